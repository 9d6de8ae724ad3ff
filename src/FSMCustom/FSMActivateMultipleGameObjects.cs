/*
 * PlayMaker action that activates every GameObject in the Targets array on entering its state,
 * then finishes immediately.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace Game.FSMCustom 
{
    [Tooltip("Custom actions"), UIHint(UIHint.Variable)]
    public class FSMActivateMultipleGameObjects : FsmStateAction
    {
        [ArrayEditor(typeof(GameObject), "", 0, 0, 65536)]
        public FsmArray Targets;
        public override void OnEnter()
        {
            foreach (var target in this.Targets.Values)
            {
                // Entries that are null or not GameObjects are skipped rather than throwing.
                if (target is GameObject go)
                {
                    go.SetActive(true);
                }
            }
            base.Finish();
        }
    }
}
