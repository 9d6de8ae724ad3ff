// Stand-in for Zenject's installers (Zenject): InstallerBase, Installer<T>, MonoInstaller(<T>), ScriptableObjectInstaller(<T>).
using UnityEngine;

namespace Zenject
{
    public interface IInstaller
    {
        void InstallBindings();
    }

    /// <summary>A plain installer; its Container (and any [Inject] member) is injected before InstallBindings.</summary>
    public abstract class InstallerBase : IInstaller
    {
        [Inject]
        private DiContainer _container = null;

        protected DiContainer Container
        {
            get { return _container; }
        }

        public abstract void InstallBindings();
    }

    public abstract class Installer<TDerived> : InstallerBase
        where TDerived : Installer<TDerived>
    {
        /// <summary>Creates the installer through the container (so its [Inject] members are filled) and installs it.</summary>
        public static void Install(DiContainer container)
        {
            container.Instantiate<TDerived>().InstallBindings();
        }
    }

    public abstract class MonoInstallerBase : MonoBehaviour, IInstaller
    {
        [Inject]
        private DiContainer _container = null;

        protected DiContainer Container
        {
            get { return _container; }
        }

        public virtual void InstallBindings()
        {
            throw new ZenjectException("MonoInstaller '" + GetType().Name + "' does not override InstallBindings.");
        }
    }

    /// <summary>An installer component, listed in a context's Installers or InstallerPrefabs.</summary>
    public class MonoInstaller : MonoInstallerBase
    {
    }

    public class MonoInstaller<TDerived> : MonoInstaller
        where TDerived : MonoInstaller<TDerived>
    {
    }

    public abstract class ScriptableObjectInstallerBase : ScriptableObject, IInstaller
    {
        [Inject]
        private DiContainer _container = null;

        protected DiContainer Container
        {
            get { return _container; }
        }

        public virtual void InstallBindings()
        {
            throw new ZenjectException("ScriptableObjectInstaller '" + GetType().Name + "' does not override InstallBindings.");
        }
    }

    /// <summary>An installer asset, listed in a context's ScriptableObjectInstallers.</summary>
    public class ScriptableObjectInstaller : ScriptableObjectInstallerBase
    {
    }

    public class ScriptableObjectInstaller<TDerived> : ScriptableObjectInstaller
        where TDerived : ScriptableObjectInstaller<TDerived>
    {
    }
}
