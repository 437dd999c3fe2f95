namespace Ixvalia.Pni.ActorSystem
{
    /// <summary>
    /// Empty base actor that adds no behaviour of its own.
    /// </summary>
    public class DeviceBaseOperationTaskActor : BaseActor
    {
        /// <summary>
        /// Creates an instance of <see cref="DeviceBaseOperationTaskActor"/>
        /// </summary>
        public DeviceBaseOperationTaskActor()
        {
        }
    }
}
