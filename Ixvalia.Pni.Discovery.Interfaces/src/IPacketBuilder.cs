namespace Ixvalia.Pni.Discovery.Interfaces
{
  /// <summary>
  /// Builders form a chain through PayloadPacket, each wrapping the payload built by the next one.
  /// </summary>
  public interface IPacketBuilder
  {
    /// <summary>
    /// Gets or sets the payload packet builder. Every packet should have the payload packet to build the payload for current packet
    /// </summary>
    /// <value>
    /// The payload packet builder.
    /// </value>
    IPacketBuilder PayloadPacket { get; }

    /// <summary>
    /// Builds the packet.
    /// </summary>
    /// <returns></returns>
    byte[] BuildPacket();
  }
}
