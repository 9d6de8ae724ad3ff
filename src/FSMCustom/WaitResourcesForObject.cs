/*
 * PlayMaker state action that holds the state until the resource manager has the resources that
 * the target's IResourceConsumer consumes. It finishes at once when no target or no consumer is
 * set; otherwise it polls on each update. SetOption must supply the resource manager at index 8.
 */
using Game.FSMCustom.Interfaces;
using Game.Interfaces;
using Game.Managers.ResourceManager;
using HutongGames.PlayMaker;

namespace Game.FSMCustom
{
        public class WaitResourcesForObject : FsmStateAction, ITutorialProvider
        {
                public FsmGameObject GameObject;
                private ResourceManager _resourceManager;
                private IResourceConsumer _resourceConsumer;

                public override void OnEnter()
                {
                        if (GameObject.Value != null)
                        {
                                IResourceConsumer resourceConsumer = GameObject.Value.GetComponent<IResourceConsumer>();
                                if (resourceConsumer != null)
                                {
                                        _resourceConsumer = resourceConsumer;
                                        // Returning here skips the immediate Finish, so OnUpdate
                                        // keeps polling.
                                        return;
                                }
                        }
                        
                        Finish();
                }
                
                public override void OnUpdate()
                {
                        // Finishes on the first update where HasResources returns true for the
                        // consumer's current consumed resources.
                        if (_resourceManager.HasResources(_resourceConsumer.GetConsumedResources()))
                        {
                                Finish();
                        }
                }
                
                public void SetOption(params object[] args)
                {
                        _resourceManager = (ResourceManager) args[8];
                }
        }
}
