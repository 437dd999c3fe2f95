using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Ixvalia.Pni.TftpServer
{
    // This interface ensures that every request type has these properties.
    // The server will create another thread with either a read or write request object depending on the received packet.
    public interface ITftpRequest
    {
        // The used socket for the file transfer.
        Socket TftpSocket { get; }

        // The servers IP address.
        EndPoint ServerIp { get; }

        // The requested file which either gets read or which to file has to be written to.
        string FileRequested { get; }

        // The file stream for reading from or writing to the requested file.
        FileStream FileStream { get; }

        // All available options which can be added as an optional parameter in the received packet.
        IDictionary<string, int> OptionalParameters { get; }

        // Function to execute when a file transfer was requested by a client.
        void RequestExecution();
    }
}
