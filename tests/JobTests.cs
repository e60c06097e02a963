using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KNmIauspBD;
using Xunit;

public class JobTests : IDisposable
{
    readonly int port;
    ServiceHost host;

    public JobTests()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        host = AppServerService.Host(port);
    }

    public void Dispose()
    {
        host.Abort();
    }

    KNmIausp Connect(bool login = true)
    {
        KNmIausp client = new KNmIausp();
        client.Set_Appserver("127.0.0.1", port.ToString());
        object output;
        string error;
        if (login) { Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "secreto" }, out output, out error)); }
        return client;
    }

    [Fact]
    public void Job1_ConnectsToTheHostAndPortAndReleasesTheSession()
    {
        KNmIausp client = Connect();
        Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        client.Dispose();
        Assert.Throws<COMException>(() => client.BuscarFechaServidor());
    }
}
