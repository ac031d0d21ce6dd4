// Stand-in for the IP-echo services that NetworkIP asks (icanhazip.com, checkip.amazonaws.com,
// ident.me), which cannot be reached here. It listens on 127.0.0.1 at the port given as its
// argument and answers every HTTP request, sent to it directly or as an HTTP proxy, with the
// caller's address as plain text.
using System.Net;
using System.Net.Sockets;
using System.Text;

TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
listener.Start();
while (true)
{
    using TcpClient client = listener.AcceptTcpClient();
    NetworkStream stream = client.GetStream();
    // Reads the request up to the blank line that ends its headers.
    StringBuilder request = new StringBuilder();
    byte[] buffer = new byte[4096];
    int read;
    while (!request.ToString().Contains("\r\n\r\n") && (read = stream.Read(buffer)) > 0)
        request.Append(Encoding.ASCII.GetString(buffer, 0, read));
    string address = ((IPEndPoint)client.Client.RemoteEndPoint!).Address.ToString() + "\n";
    stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: " + address.Length + "\r\nConnection: close\r\n\r\n" + address));
}
