using System;
using System.Runtime.InteropServices;
using KFdEscurBD;
using Xunit;

public class KFdEscurTests : IClassFixture<Server>
{
    readonly Server server;

    public KFdEscurTests(Server server)
    {
        this.server = server;
    }

    /// <summary>
    /// Returns a bridge whose session has logged in as "ana", the one user the fixture's server
    /// accepts; the assertion fails the test at once if the login does not return 0.
    /// </summary>
    KFdEscur LoggedIn()
    {
        KFdEscur bridge = new KFdEscur();
        bridge.Set_Appserver("localhost", server.Port);
        object dataOut;
        string error;
        Assert.Equal(0, bridge.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
        return bridge;
    }

    [Fact]
    public void ProgramLoginAcceptsKnownUsersOnly()
    {
        KFdEscur bridge = new KFdEscur();
        bridge.Set_Appserver("localhost", server.Port);
        object dataOut;
        string error;
        // The server answers 1 and "The user 'bob' is not valid" for a name outside its user list,
        // and a later login on the same bridge can still succeed.
        Assert.Equal(1, bridge.ProgramLogin(new object[] { "bob" }, out dataOut, out error));
        Assert.Equal("The user 'bob' is not valid", error);
        Assert.Equal(0, bridge.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
        Assert.Equal(new object[] { "ana" }, dataOut);
        bridge.Dispose();
        // After Dispose, any further call is expected to surface as a COMException.
        Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
    }

    [Fact]
    public void AppliedUpdatesAreReadBack()
    {
        KFdEscur bridge = LoggedIn();
        int errorCount, recsOut;
        object owner = null, parameters = 7;
        // The server returns null and stores the delta under "clientes"; the test expects the null
        // to arrive as DBNull.Value.
        Assert.Equal(DBNull.Value, bridge.AS_ApplyUpdates("clientes", "fila1", -1, out errorCount, ref owner));
        Assert.Equal(0, errorCount);
        // Count -1 asks for every stored record, so with one delta applied the result is { "fila1"
        // } and RecsOut is 1. The 7 passed in comes back as "", yet AS_GetParams then returns { 7
        // }, so the scalar reached the server wrapped in a one-element array.
        Assert.Equal(new object[] { "fila1" }, bridge.AS_GetRecords("clientes", -1, out recsOut, 0, null, ref parameters, ref owner));
        Assert.Equal(1, recsOut);
        Assert.Equal("", parameters);
        Assert.Equal(new object[] { 7 }, bridge.AS_GetParams("clientes", ref owner));
        // Contains is used because the list holds every provider with at least one stored record
        // in the shared server.
        Assert.Contains("clientes", (object[])bridge.AS_GetProviderNames());
    }

    [Fact]
    public void ProviderRequestsReachTheProvider()
    {
        KFdEscur bridge = LoggedIn();
        object owner = null, parameters = new object[] { "a", 2 };
        // The server echoes Data, so { "" } shows that DBNull.Value went out as a one-element
        // array holding an empty string.
        Assert.Equal(new object[] { "" }, bridge.AS_DataRequest("pedidos", DBNull.Value));
        Assert.Equal("fila", bridge.AS_RowRequest("pedidos", "fila", 0, ref owner));
        bridge.AS_Execute("pedidos", "borrar", ref parameters, ref owner);
        // AS_Execute stored these params under "pedidos", and AS_GetParams reads them back
        // unchanged.
        Assert.Equal(new object[] { "a", 2 }, bridge.AS_GetParams("pedidos", ref owner));
    }

    [Fact]
    public void GenericSendsNullAsEmptyString()
    {
        KFdEscur bridge = LoggedIn();
        object dataOut;
        // The server returns the input's length and echoes the input, so 1 and { "" } show
        // DBNull.Value was sent as a one-element array of "".
        Assert.Equal(1, bridge.Generic(DBNull.Value, out dataOut));
        Assert.Equal(new object[] { "" }, dataOut);
    }

    [Fact]
    public void BuscarFechaServidorIsTheServersClock()
    {
        Assert.InRange(LoggedIn().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ActualizarSalidasAndAsignaEmpresaReachTheServer()
    {
        KFdEscur bridge = LoggedIn();
        bridge.ActualizarSalidas("P0042");
        bridge.AsignaEmpresa(new object[] { "E0042" });
        // The server prints each call with arrays in brackets, giving "AsignaEmpresa([E0042])".
        Assert.True(server.WaitFor("ActualizarSalidas(P0042)"));
        Assert.True(server.WaitFor("AsignaEmpresa([E0042])"));
    }

    [Fact]
    public void BuscarPathProgramaArregloReturnsTheServersPath()
    {
        object dataOut;
        LoggedIn().BuscarPathProgramaArreglo(new object[] { "P01", "menu" }, "x=1", "A", "ana", out dataOut);
        // The server appends the three strings to the two-item program array, which gives five
        // items.
        Assert.Equal(new object[] { "P01", "menu", "x=1", "A", "ana" }, dataOut);
    }

    [Fact]
    public void GenerarRMTReturnsTheServersResult()
    {
        // The server returns the input's length, here 2.
        Assert.Equal(2, LoggedIn().GenerarRMT(new object[] { "E1", 5 }));
    }

    [Fact]
    public void EjecutarSQLReturnsTheServersOutput()
    {
        object dataOut;
        string error;
        Assert.Equal(0, LoggedIn().EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
        Assert.Equal(new object[] { "select 1" }, dataOut);
        Assert.Equal("", error);
    }

    [Fact]
    public void ErrorsReachTheCallerAsCOMException()
    {
        KFdEscur bridge = new KFdEscur();
        bridge.Set_Appserver("localhost", server.Port);
        object dataOut;
        // Without a login, Serve throws a FaultException, and its text is expected unchanged as
        // the COMException message.
        Assert.Equal("The session has not logged in", Assert.Throws<COMException>(() => bridge.Generic(new object[0], out dataOut)).Message);
        string error;
        // A plain string in place of an array is also expected to throw.
        Assert.Throws<COMException>(() => bridge.ProgramLogin("ana", out dataOut, out error));
    }

    [Fact]
    public void ProgramLoginReportsALostServerInItsErrorText()
    {
        KFdEscur bridge = new KFdEscur();
        object dataOut;
        string error;
        // Disposing this server ends its process, so the second login finds no server; the test
        // expects 1 and an error text instead of an exception.
        using (Server gone = new Server(Server.FreePort(), "ana"))
        {
            bridge.Set_Appserver("localhost", gone.Port);
            Assert.Equal(0, bridge.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
        }
        Assert.Equal(1, bridge.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
        Assert.NotEmpty(error);
    }
}

/// <summary>
/// No fixture here: each test reuses one port, so that a restarted server answers at the address
/// the bridge already holds.
/// </summary>
public class ReconnectTests
{
    [Fact]
    public void EjecutarSQLReconnectsAndReplaysTheLogin()
    {
        string port = Server.FreePort();
        KFdEscur bridge = new KFdEscur();
        object dataOut;
        string error;
        using (new Server(port, "ana"))
        {
            bridge.Set_Appserver("localhost", port);
            Assert.Equal(0, bridge.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
        }
        using (Server server = new Server(port, "ana"))
        {
            Assert.Equal(0, bridge.EjecutarSQL(new object[] { "select 2" }, out dataOut, out error));
            Assert.Equal(new object[] { "select 2" }, dataOut);
            // This server logs a login for "ana" that the test never made on it, so the bridge
            // logged in again with the earlier user before EjecutarSQL.
            Assert.True(server.WaitFor("ProgramLogin([ana])"));
            bridge.Set_Appserver("localhost", port);
            // A second Set_Appserver is expected to end the open session, which the server prints
            // as "Session ended".
            Assert.True(server.WaitFor("Session ended"));
        }
        using (new Server(port, "luis"))
        {
            // This server only knows "luis", so the replayed login fails and its error text
            // becomes the COMException message.
            Assert.Equal("The user 'ana' is not valid", Assert.Throws<COMException>(() => bridge.EjecutarSQL(new object[] { "select 3" }, out dataOut, out error)).Message);
        }
    }
}
