using Ixvalia.Pni.Core.Interfaces;


namespace Ixvalia.Pni.Core.Model
{
    /// <summary>
    ///     Base Model Class
    /// </summary>
    public class BaseModel
    {
        /// <summary>
        ///     Identifier used to Track the Request
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        ///     Processing Type of the Request
        /// </summary>
        public RequestProcessingType ProcessingType { get; set; }

        /// <summary>
        ///     Priority Type, This indictes the Type of the Priority Value assigned to the Request
        /// </summary>
        public RequestPriorityType PriorityType { get; set; }

        /// <summary>
        ///     Priority Value for the Current Request
        /// </summary>
        public RequestPriorityValue PriorityValue { get; set; }
    }
}
