/*
 * Report of prerequisite checks, with two integer status values and a completion flag.
 */
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.Core.Interfaces
{
    public class PreRequisitesActionData : BaseModel
    {
        #region Public Properties

        public int IsPCapInstalled { get; set; }

        public int IsVisualCppInstalled { get; set; }

        public bool ActionCompleted { get; set; }

        #endregion
    }
}
