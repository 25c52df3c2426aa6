using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using AppServer;
using Xunit;

namespace KNmIMoicBD.Tests
{
    /// <summary>
    /// Each test hosts the stand-in app server on a free loopback port and logs in as a caller would.
    /// </summary>
    public class KNmIMoicTests : IDisposable
    {
        /// <summary>
        /// Expected end of the message when a member that does not log in again is called after its
        /// session was lost.
        /// </summary>
        private const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        private readonly string server;
        private ServiceHost host;
        private readonly KNmIMoic app;

        public KNmIMoicTests()
        {
            // Listening on port 0 makes the system choose a free port; it is read back and the
            // listener stopped so the host can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            server = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The service name must match the one Connect passes to Set_Appserver. The two
            // provider names are what AS_GetProviderNames returns, joined by commas.
            host = AppServerService.Open(server, "KNmIMoicWCF", "dspEmpleados", "dspCargos");
            app = Connect();
            object data;
            string error;
            // Logging in sets the server session's user; without it every other server member
            // faults with "no hay una sesión iniciada".
            app.ProgramLogin(new object[] { "ana", "clave" }, out data, out error);
        }

        public void Dispose()
        {
            app.Dispose();
            host.Abort();
        }

        private KNmIMoic Connect()
        {
            var client = new KNmIMoic();
            client.Set_Appserver(server, "KNmIMoicWCF");
            return client;
        }

        /// <summary>
        /// Aborting and reopening the host on the same address drops every server session, so the
        /// client's next call reaches a session that has no logged-in user.
        /// </summary>
        private void RestartServer()
        {
            host.Abort();
            host = AppServerService.Open(server, "KNmIMoicWCF", "dspEmpleados", "dspCargos");
        }

        [Fact]
        public void ProgramLogin_ReturnsTheServerDataOrItsRefusal()
        {
            var client = Connect();
            object data;
            string error;
            Assert.Equal(0, client.ProgramLogin(new object[] { "luis" }, out data, out error));
            Assert.Equal(new object[] { "luis" }, data);
            Assert.Equal(1, client.ProgramLogin(new object[] { "" }, out data, out error));
            Assert.Equal("Usuario no válido", error);
            client.Dispose();
        }

        [Fact]
        public void AS_GetRecords_SendsItsArgumentsAndReturnsParams()
        {
            object param = new object[] { "a", 2 }, owner = "own";
            int recs;
            // The server answers with its received arguments as text, in order: ProviderName,
            // Count, Options, CommandText, Params and OwnerData. RecsOut is the server's Params
            // length, here 2.
            Assert.Equal("{dspEmpleados, -1, 0, select 1, {a, 2}, own}", app.AS_GetRecords("dspEmpleados", -1, out recs, 0, "select 1", ref param, ref owner));
            Assert.Equal(2, recs);
            Assert.Equal(new object[] { "a", 2 }, param);
        }

        [Fact]
        public void AS_GetRecords_SendsNullTextAsEmptyAndLoneOrDBNullParamsAsOneElement()
        {
            object param = DBNull.Value, owner = "own";
            int recs;
            // DBNull params arrive as one empty string, which Show prints as {}, so RecsOut is 1.
            // A null command arrives as empty text, hence the empty slot between the commas.
            Assert.Equal("{p, 5, 1, , {}, own}", app.AS_GetRecords("p", 5, out recs, 1, null, ref param, ref owner));
            Assert.Equal(1, recs);
            param = "x";
            // A lone non-array value arrives wrapped as a one-element array, so "x" shows as {x}
            // and RecsOut is again 1.
            Assert.Equal("{p, 5, 1, t, {x}, own}", app.AS_GetRecords("p", 5, out recs, 1, "t", ref param, ref owner));
            Assert.Equal(1, recs);
        }

        [Fact]
        public void AS_ApplyUpdates_GivesNullResultAsDBNull()
        {
            object owner = "own";
            int errors;
            Assert.Same(DBNull.Value, app.AS_ApplyUpdates("dspEmpleados", "delta", 3, out errors, ref owner));
            Assert.Equal(0, errors);
            Assert.Equal("{dspEmpleados, delta, 3, own}", owner);
        }

        [Fact]
        public void AS_GetProviderNamesAndParams_ComeFromTheServer()
        {
            object owner = "own";
            Assert.Equal("dspEmpleados,dspCargos", app.AS_GetProviderNames());
            Assert.Equal("{dspCargos, own}", app.AS_GetParams("dspCargos", ref owner));
        }

        [Fact]
        public void AS_RowRequestAndDataRequest_SendTheirArguments()
        {
            object owner = "own";
            Assert.Equal("{p, fila, 2, own}", app.AS_RowRequest("p", "fila", 2, ref owner));
            Assert.Equal("{p, {a, b}}", app.AS_DataRequest("p", new object[] { "a", "b" }));
        }

        [Fact]
        public void AS_Execute_RunsAndAnEmptyCommandComesBackAsTheServerFault()
        {
            object param = "id=1", owner = "own";
            app.AS_Execute("p", "delete", ref param, ref owner);
            var ex = Assert.Throws<COMException>(() => app.AS_Execute("p", "", ref param, ref owner));
            Assert.Equal("AS_Execute: el comando está vacío", ex.Message);
        }

        [Fact]
        public void Generic_ReturnsTheServerData()
        {
            object data;
            Assert.Equal(0, app.Generic(new object[] { "f", 1 }, out data));
            Assert.Equal(new object[] { "f", 1 }, data);
        }

        [Fact]
        public void DBNullInput_IsSentAsOneEmptyString()
        {
            object data;
            Assert.Equal("{p, {}}", app.AS_DataRequest("p", DBNull.Value));
            // Generic echoes pDataIN, so the one empty string sent for DBNull becomes visible as {
            // "" }.
            app.Generic(DBNull.Value, out data);
            Assert.Equal(new object[] { "" }, data);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServerClock()
        {
            // Client and server run on the same machine, so a one-minute window either way covers
            // the round trip.
            Assert.InRange(app.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_ReturnsTheServerData()
        {
            object data;
            app.BuscarPathProgramaArreglo(new object[] { "NOMINA" }, "x", "A", "ana", out data);
            // The server returns its four arguments in order, with the program array nested as the
            // first element.
            Assert.Equal(new object[] { new object[] { "NOMINA" }, "x", "A", "ana" }, data);
        }

        [Fact]
        public void ActualizarSalidas_ReachesTheServer()
        {
            app.ActualizarSalidas("NOMINA");
            // A client fresh from Connect never logged in, so its server session has no user and
            // the server's fault text comes through.
            var ex = Assert.Throws<COMException>(() => Connect().ActualizarSalidas("NOMINA"));
            Assert.Equal("ActualizarSalidas: no hay una sesión iniciada", ex.Message);
        }

        [Fact]
        public void GenerarRMT_ReturnsTheServerCount()
        {
            // Call's params array receives the single object[] argument as the array itself, so
            // the server returns pDataIN, and the count is its three elements.
            Assert.Equal(3, app.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AsignaEmpresa_ReachesTheServer()
        {
            app.AsignaEmpresa(new object[] { "001" });
            var ex = Assert.Throws<COMException>(() => Connect().AsignaEmpresa(new object[] { "001" }));
            Assert.Equal("AsignaEmpresa: no hay una sesión iniciada", ex.Message);
        }

        [Fact]
        public void EjecutarSQL_ReturnsTheServerData()
        {
            object data;
            string error;
            Assert.Equal(0, app.EjecutarSQL(new object[] { "select 1" }, out data, out error));
            Assert.Equal(new object[] { "select 1" }, data);
            Assert.Equal("", error);
        }

        [Fact]
        public void AfterARestart_RetryingMembersLogInAgainAndSucceed()
        {
            // After the restart, EjecutarSQL is expected to log in again and repeat the call, so
            // the echoed data still arrives.
            RestartServer();
            object data;
            string error;
            Assert.Equal(0, app.EjecutarSQL(new object[] { "select 1" }, out data, out error));
            Assert.Equal(new object[] { "select 1" }, data);
        }

        [Fact]
        public void AfterARestart_OtherMembersReportTheInactivityText()
        {
            RestartServer();
            // BuscarFechaServidor is expected not to retry. Its message is an exception type name,
            // two spaces, then the inactivity text.
            var ex = Assert.Throws<COMException>(() => app.BuscarFechaServidor());
            Assert.StartsWith("System.", ex.Message);
            Assert.EndsWith("Exception  " + Inactivity, ex.Message);
        }

        [Fact]
        public void AfterARestart_ARefusedLoginEndsWithTheServerText()
        {
            object data;
            string error;
            // The last login sent had an empty name. After the restart the test expects the
            // client's renewed login to be refused, and the COMException to carry that refusal
            // text.
            app.ProgramLogin(new object[] { "" }, out data, out error);
            object owner = "own";
            int errors;
            RestartServer();
            var ex = Assert.Throws<COMException>(() => app.AS_ApplyUpdates("p", "delta", 0, out errors, ref owner));
            Assert.Equal("Usuario no válido", ex.Message);
        }

        [Fact]
        public void CallBeforeSet_Appserver_IsACOMException()
        {
            // With no Set_Appserver call there is no channel, so the call's NullReferenceException
            // reaches the caller as a COMException whose message starts with the type name.
            var ex = Assert.Throws<COMException>(() => new KNmIMoic().GenerarRMT(new object[0]));
            Assert.StartsWith("System.NullReferenceException", ex.Message);
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            app.Dispose();
            // Dispose closed the channel, so this call is expected to fail.
            Assert.Throws<COMException>(() => app.GenerarRMT(new object[0]));
        }

        [Fact]
        public void Dispose_AbortsAFaultedChannelWithoutThrowing()
        {
            // Mono's client channel stays open when its connection is lost, so the test faults it
            // the way a lost session would on the framework.
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            // The test uses reflection to read the client's private field com and its remoting
            // proxy's channel field. It then invokes the protected Fault method, so Dispose meets
            // a channel in the Faulted state and must finish without throwing.
            var proxy = RemotingServices.GetRealProxy(typeof(KNmIMoic).GetField("com", flags).GetValue(app));
            var channel = proxy.GetType().GetField("channel", flags).GetValue(proxy);
            typeof(CommunicationObject).GetMethod("Fault", flags).Invoke(channel, null);
            app.Dispose();
        }
    }
}
