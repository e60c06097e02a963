using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KNmIauspBD;
using Xunit;

public class KNmIauspTests : IDisposable
{
    readonly int port;
    ServiceHost host;

    public KNmIauspTests()
    {
        // Binding port 0 makes the OS pick a free port. The listener is stopped again so that the
        // host can bind that same port.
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
    public void ConnectsReadsTheServerDateAndReleasesTheSession()
    {
        KNmIausp client = Connect();
        Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        client.Dispose();
        Assert.Throws<COMException>(() => client.BuscarFechaServidor());
    }

    // What the stand-in printed while the action ran: it logs each call it gets.
    static string ServerLog(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try { action(); } finally { Console.SetOut(console); }
        return log.ToString();
    }

    void RestartServer()
    {
        // Reopening on the same port keeps the client's address valid. The new host has no session
        // with a user, but it still holds the static rows, config and processes.
        host.Abort();
        host = AppServerService.Host(port);
    }

    [Fact]
    public void LogsInAndReportsTheServersRefusal()
    {
        KNmIausp client = Connect(false);
        object output;
        string error;
        Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "secreto" }, out output, out error));
        Assert.Equal("ana", ((object[])output)[0]);
        Assert.Equal(1, client.ProgramLogin(new object[] { "ana", "" }, out output, out error));
        Assert.Contains("vacíos", error);
    }

    [Fact]
    public void GenericSendsItsDataAndDBNullAsAnEmptyString()
    {
        KNmIausp client = Connect();
        object output;
        Assert.Equal(2, client.Generic(new object[] { "a", new object[] { 1, 2 } }, out output));
        Assert.Equal(new object[] { "a", new object[] { 1, 2 } }, (object[])output);
        // DBNull.Value is expected to reach the server as { "" }, so the echoed array has Length
        // 1.
        Assert.Equal(1, client.Generic(DBNull.Value, out output));
        Assert.Equal(new object[] { "" }, (object[])output);
    }

    [Fact]
    public void ActualizarSalidasReachesTheServerWithTheCode()
    {
        KNmIausp client = Connect();
        Assert.Contains("ActualizarSalidas(NM001)", ServerLog(() => client.ActualizarSalidas("NM001")));
    }

    [Fact]
    public void BuscarPathProgramaArregloGivesAPathForEachProgram()
    {
        KNmIausp client = Connect();
        object output;
        client.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "p=1", "A", "ana", out output);
        Assert.Equal(new object[] { "A/ana/NM001?p=1", "A/ana/NM002?p=1" }, (object[])output);
    }

    [Fact]
    public void GenerarRMTGivesTheServersResult()
    {
        Assert.Equal(3, Connect().GenerarRMT(new object[] { "x", "y", "z" }));
    }

    [Fact]
    public void EjecutarSQLSeesTheAssignedCompanyAndReportsErrors()
    {
        KNmIausp client = Connect();
        // The company is kept per session, so EjecutarSQL on the same client sees "EMP01". An
        // empty SQL text gives 1 with "Texto SQL vacío".
        client.AsignaEmpresa(new object[] { "EMP01" });
        object output;
        string error;
        Assert.Equal(0, client.EjecutarSQL(new object[] { "SELECT 1" }, out output, out error));
        Assert.Equal(new object[] { "EMP01", "SELECT 1" }, (object[])output);
        Assert.Equal(1, client.EjecutarSQL(new object[] { "" }, out output, out error));
        Assert.NotEmpty(error);
    }

    [Fact]
    public void ProgresoAnswersForWhatProcesarStarted()
    {
        KNmIausp client = Connect();
        object output;
        string error;
        Assert.Equal(0, client.procesar(new object[] { "NOMINA" }, out output, out error));
        // processes is static and shared by every test, so the id is taken from the answer rather
        // than assumed to be 1. progreso returns { id, "Terminado" } followed by the data that was
        // started.
        object id = ((object[])output)[0];
        Assert.Equal(0, client.progreso(new object[] { id }, out output, out error));
        Assert.Contains("NOMINA", (object[])output);
    }

    [Fact]
    public void LeerEscribirConfigReadsBackASettingWritten()
    {
        KNmIausp client = Connect();
        object output;
        string error;
        client.LeerEscribirConfig(new object[] { "ruta", "/datos" }, out output, out error);
        Assert.Equal(0, client.LeerEscribirConfig(new object[] { "ruta" }, out output, out error));
        Assert.Equal(new object[] { "/datos" }, (object[])output);
    }

    [Fact]
    public void ProviderWritesAreSeenByProviderReads()
    {
        KNmIausp client = Connect();
        int errors, count = 0;
        object owner = null, parameters = "";
        Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("empleados", "fila1", 0, out errors, ref owner));
        client.AS_Execute("empleados", "fila2", ref parameters, ref owner);
        parameters = DBNull.Value;
        Assert.Contains("empleados", (string)client.AS_GetProviderNames());
        Assert.Equal(2, client.AS_GetParams("empleados", ref owner));

        object records = null;
        string log = ServerLog(() => records = client.AS_GetRecords("empleados", -1, out count, 0, null, ref parameters, ref owner));
        // The log shows that the null CommandText arrived as "" and the DBNull Params as an empty
        // array. A Count of -1 returns every row.
        Assert.Contains("AS_GetRecords(empleados, -1, , [])", log);
        Assert.Equal(new object[] { "fila1", "fila2" }, (object[])records);
        Assert.Equal(2, count);
        // The client is expected to set the ref Params to "" whatever was passed in, as the second
        // call with "uno" also shows.
        Assert.Equal("", parameters);
        parameters = "uno";
        Assert.Equal(new object[] { "fila1" }, (object[])client.AS_GetRecords("empleados", 1, out count, 0, "SELECT", ref parameters, ref owner));
        Assert.Equal("", parameters);

        Assert.Equal("fila1", client.AS_RowRequest("empleados", "fila1", 0, ref owner));
        Assert.Equal(new object[] { "" }, (object[])client.AS_DataRequest("empleados", DBNull.Value));
        Assert.Equal(new object[] { "d" }, (object[])client.AS_DataRequest("empleados", new object[] { "d" }));
    }

    [Fact]
    public void RetryingCallsReconnectAndReplayTheLogin()
    {
        KNmIausp client = Connect();
        object owner = null, parameters = DBNull.Value, output;
        int count;
        string error;
        RestartServer();
        Assert.NotNull(client.AS_GetRecords("reconexion", -1, out count, 0, "", ref parameters, ref owner));
        RestartServer();
        // Rows created the "reconexion" entry during AS_GetRecords, and that static entry survives
        // this restart.
        Assert.Contains("reconexion", (string)client.AS_GetProviderNames());
        RestartServer();
        Assert.Equal(0, client.EjecutarSQL(new object[] { "SELECT 2" }, out output, out error));
    }

    [Fact]
    public void FaultsAndLostConnectionsReachCom()
    {
        KNmIausp client = Connect(false);
        COMException fault = Assert.Throws<COMException>(() => client.BuscarFechaServidor());
        Assert.Contains("Sesión no iniciada", fault.Message);

        client = Connect();
        // With the host aborted and not reopened, the call is expected to fail with the inactivity
        // message. The following ProgramLogin is expected to return 0 with output 0 and a
        // non-empty error.
        host.Abort();
        COMException lost = Assert.Throws<COMException>(() => client.BuscarFechaServidor());
        Assert.Contains("El tiempo de inactividad ha sido superado", lost.Message);
        object output;
        string error;
        Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "secreto" }, out output, out error));
        Assert.Equal(0, output);
        Assert.NotEmpty(error);
    }
}
