/*
 * Fills a UIHint with the cost of this state's interactable as a Require row. Nothing is added
 * when there are no balance settings or the cost list is empty.
 */
using Game.Entities.Enums;
using Game.Entities.Settings;
using Game.Managers.ResourceManager;
using Game.UI.Hint;
using Game.UI.Hint.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.States
{
    public class WorkerBuildingState : BaseState
    {
        [Inject]
        public void Construct(ResourceManager resourceManager)
        {
            _resourceManager = resourceManager;
        }

        public override void OnHintShown(UIHint hint)
        {
            if(GetBalanceSettings() != null)
            {
                if (GetBalanceSettings().Cost.Length != 0)
                {
                    // When at least one ToolBox is in stock, the hint lists a single ToolBox
                    // instead of the configured cost; otherwise the balance settings' Cost is
                    // shown.
                    var resources = _resourceManager.HasResource(EResourceType.ToolBox, 1) ?
                        new ResourceStack[] { new ResourceStack { EffectType = EResourceEffectType.ToolBox, ResourceCount = 1, ResourceType = EResourceType.ToolBox } } :
                        GetBalanceSettings().Cost;
                        

                    hint
                        .SetType(UIHint.UIHintType.Require)
                        .SetPosition(GetHintPosition(EHintPositionType.Up))
                        .AddRow(new UIRowDefinitionNegative
                        {
                            Header = "",
                            Resources = resources
                        })
                        .FitToScreen();
                }
            }
        }
    }
}
