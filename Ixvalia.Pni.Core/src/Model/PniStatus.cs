/*
 * Status result holding a list of typed messages, with an overall Status derived from them on each
 * read.
 */
using System.Collections.Generic;


namespace Ixvalia.Pni.Core.Model
{
    public class PniStatus : BaseModel
    {
        public PniStatus()
        {
            Messages = new List<Message>();
        }

        public class Message
        {
            public Status Type { get; set; }
            public string Code { get; set; }
            public string Description { get; set; }
        }

        /// <summary>
        /// Yields the message Type with the smallest numeric value, starting from Success, so types
        /// numbered above Success never win. An empty list gives Success, and the loop stops as
        /// soon as the running result is Failed.
        /// </summary>
        public Status Status
        {
            get
            {
                var status = Status.Success;

                foreach (var item in Messages)
                {
                    if ((int) item.Type < (int) status)
                    {
                        status = item.Type;
                    }

                    if (status == Status.Failed)
                    {
                        break;
                    }
                }

                return status;
            }
        }

        /// <summary>
        ///     List of Status Message information.
        /// </summary>
        public IList<Message> Messages { get; set; }
    }
}
