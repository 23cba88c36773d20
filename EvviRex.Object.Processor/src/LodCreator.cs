/*
 * Base for LOD generation algorithms: subclasses build a model for one LOD from another and report
 * progress through a throttled event tagged with the algorithm name.
 */
using System.ComponentModel;
using EvviRex.Interfaces.Events;
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor
{
    public abstract class LodCreator
    {
        #region events

        public event ProgressMessage? ProgressMessage;

        #endregion

        #region variables

        private int _lastProgressReport;

        #endregion

        #region properties

        /// <summary>
        /// Gets the name of the LOD creator algoritm.
        /// </summary>
        [Browsable(false)]
        public string Name { get; }

        #endregion

        #region constructor/destructor
        
        /// <summary>
        /// Initializes a new instance of the <see cref="LodCreator"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        protected LodCreator(string name)
        {
            this.Name = name;
        }

        #endregion

        #region methods
        
        public abstract ObjectModel GetLod(ObjectModel obj, int fromLod, int toLod);

        /// <summary>
        /// A counter limits how often progress is reported. It starts at 0, so the first call
        /// always reports; with reportOnceEvery 10 it then reports on every tenth call, and with 0
        /// it reports on every call. Without a subscriber the counter does not change.
        /// </summary>
        protected void RaiseProgressEvent(double progress, int reportOnceEvery = 0)
        {
            if (this.ProgressMessage != null)
            {
                this._lastProgressReport--;
                if (this._lastProgressReport <= 0)
                {
                    this.ProgressMessage(progress, this.Name);
                    this._lastProgressReport = reportOnceEvery;
                }
            }
        }

        #endregion
    }
}
