/*
 * A looping variant that ends only when Stop is called. Once particles exist, it reports playing
 * until Stop sets the flag. The flag resets while waiting for the particles of the next use.
 */
namespace Game.Effects.FXPlayer
{
    public class LoopFXPlayable : FXPlayable
    {
        private bool _forceStop;

        public override bool IsPlaying()
        {
            if (!this._isParticlesCreated)
            {
                this._forceStop = false;
                return true;
            }
            
            return !this._forceStop;
        }

        public override void Stop()
        {
            base.Stop();
            this._forceStop = true;
        }
    }
}
