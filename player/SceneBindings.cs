// A scene's ZenjectBindings, which no scene file holds: on a scene prefab of the table, binds the listed components in the scene's container, under their ids or with all their interfaces.
using System.Linq;
using UnityEngine;
using Zenject;

namespace Player
{
    public class SceneBindings : MonoInstaller
    {
        public Component[] Components = new Component[0];
        public string[] Ids = new string[0];
        public Component[] WithInterfaces = new Component[0];

        public override void InstallBindings()
        {
            for (int i = 0; i < Components.Length; i++) Container.Bind(Components[i].GetType()).WithId(Ids[i]).FromInstance(Components[i]);
            foreach (Component c in WithInterfaces) Container.Bind(c.GetType().GetInterfaces().Append(c.GetType()).ToArray()).FromInstance(c);
        }
    }
}
