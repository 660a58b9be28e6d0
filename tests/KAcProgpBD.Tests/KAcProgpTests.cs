namespace KAcProgpBD.Tests
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using ProgramGatewayServer;
    using Xunit;

    /// <summary>
    /// Drives KAcProgp as a COM client does, against the stand-in server hosted on a loopback port.
    /// </summary>
    public class KAcProgpTests : IDisposable
    {
        /// <summary>
        /// The tests expect this text after the exception name; depending on the member, two spaces
        /// or none separate the two.
        /// </summary>
        const string Expired = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        string port;
        ServiceHost host;
        StringWriter printed = new StringWriter();
        KAcProgp server = new KAcProgp();
        object dataOut;
        string error;
        /// <summary>
        /// Passed by ref to the AS_ members; the service prints it and echoes it, so "owner"
        /// appears in the expected results.
        /// </summary>
        object ownerData = "owner";

        public KAcProgpTests()
        {
            // Port 0 lets the system pick a free port; the listener stops at once so that the
            // service host can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            host = ProgramGatewayService.Open(port);
            // Captures what the in-process service writes with Console.WriteLine, so members that
            // return nothing can still be checked.
            Console.SetOut(printed);
            server.Set_Appserver("localhost", port);
        }

        public void Dispose()
        {
            host.Abort();
        }

        int Login(string user)
        {
            return server.ProgramLogin(new object[] { user }, out dataOut, out error);
        }

        /// <summary>
        /// Loses the connection: the server goes down and comes back on the same port.
        /// </summary>
        void Reopen()
        {
            // The new host starts its sessions with no user, so the client's next call must log in
            // again or fail.
            host.Close();
            host = ProgramGatewayService.Open(port);
        }

        #region Members
        [Fact]
        public void SetAppserverConnectsToTheServer()
        {
            // With no login yet, the service's fault text reaches the caller as a COMException
            // message, which shows that the channel to the port works.
            COMException e = Assert.Throws<COMException>(() => server.Generic(new object[] { "a" }, out dataOut));
            Assert.Equal("No user is logged in on this session", e.Message);
        }

        [Fact]
        public void ProgramLoginStartsTheSession()
        {
            Assert.Equal(0, Login("ana"));
            Assert.Equal(new object[] { "ana" }, dataOut);
        }

        [Fact]
        public void Generic()
        {
            Login("ana");
            Assert.Equal(2, server.Generic(new object[] { "a", 7 }, out dataOut));
            // The service returns the session user followed by the items sent, and returns their
            // count, 2.
            Assert.Equal(new object[] { "ana", "a", 7 }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            Login("ana");
            // The service and the test share one clock, so a minute either way is enough slack.
            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas()
        {
            Login("ana");
            server.ActualizarSalidas("P01");
            // The member returns nothing, so the printed line is checked instead: the user appears
            // in parentheses and the arguments appear as a bracketed list with strings quoted.
            Assert.Contains("ActualizarSalidas (ana) [\"P01\"]", printed.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            Login("ana");
            server.BuscarPathProgramaArreglo(new object[] { "P1" }, "x", "A", "u1", out dataOut);
            Assert.Equal(new object[] { "ana", "P1", "x", "A", "u1" }, dataOut);
        }

        [Fact]
        public void GenerarRMT()
        {
            Login("ana");
            Assert.Equal(3, server.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void AsignaEmpresa()
        {
            Login("ana");
            server.AsignaEmpresa(new object[] { "E1" });
            Assert.Contains("AsignaEmpresa (ana) [\"E1\"]", printed.ToString());
        }

        [Fact]
        public void EjecutarSQL()
        {
            Login("ana");
            Assert.Equal(1, server.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana", "select 1" }, dataOut);
            Reopen();
            // After Reopen, EjecutarSQL does not recover but throws, with two spaces after the
            // exception name.
            Assert.Equal("System.TimeoutException  " + Expired, Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "update" }, out dataOut, out error)).Message);
        }

        [Fact]
        public void Procesar()
        {
            Login("ana");
            Assert.Equal(2, server.Procesar(new object[] { "p", 1 }, out dataOut, out error));
            Assert.Equal(new object[] { "ana", "p", 1 }, dataOut);
        }

        [Fact]
        public void Progreso()
        {
            Login("ana");
            Assert.Equal(1, server.Progreso(new object[] { "job" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana", "job" }, dataOut);
        }

        [Fact]
        public void ASApplyUpdatesTurnsNullIntoDBNull()
        {
            Login("ana");
            int errorCount;
            // The service returns null; the test expects KAcProgp to hand back DBNull.Value
            // instead.
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("dsp", "delta", -1, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            Reopen();
            // The session is lost as in EjecutarSQL, but here no space separates the exception
            // name from the text.
            Assert.Equal("System.TimeoutException" + Expired, Assert.Throws<COMException>(() => server.AS_ApplyUpdates("dsp", "delta", -1, out errorCount, ref ownerData)).Message);
        }

        [Fact]
        public void ASGetRecords()
        {
            Login("ana");
            int recsOut;
            object parameters = new object[] { "01", 2 };
            Assert.Equal("AS_GetRecords dsp: [\"select\", [\"01\", 2]]", server.AS_GetRecords("dsp", -1, out recsOut, 0, "select", ref parameters, ref ownerData));
            // RecsOut is the length of the array the service received, here 2.
            Assert.Equal(2, recsOut);
            // The ref Params comes back as an empty string, not as the array that was sent.
            Assert.Equal("", parameters);
        }

        [Fact]
        public void ASDataRequest()
        {
            Login("ana");
            Assert.Equal("AS_DataRequest dsp: [\"x\"]", server.AS_DataRequest("dsp", new object[] { "x" }));
        }

        [Fact]
        public void ASGetProviderNames()
        {
            Login("ana");
            server.AS_GetParams("a", ref ownerData);
            server.AS_DataRequest("b", new object[] { "x" });
            // Providers are listed comma-separated, in the order each was first named in the
            // session.
            Assert.Equal("a,b", server.AS_GetProviderNames());
        }

        [Fact]
        public void ASGetParams()
        {
            Login("ana");
            Assert.Equal("AS_GetParams dsp: [\"owner\"]", server.AS_GetParams("dsp", ref ownerData));
        }

        [Fact]
        public void ASRowRequest()
        {
            Login("ana");
            Assert.Equal("AS_RowRequest dsp: [\"row\", 3, \"owner\"]", server.AS_RowRequest("dsp", "row", 3, ref ownerData));
        }

        [Fact]
        public void ASExecute()
        {
            Login("ana");
            object parameters = "1";
            server.AS_Execute("dsp", "delete", ref parameters, ref ownerData);
            Assert.Contains("AS_Execute (ana) [\"dsp\", \"delete\", \"1\", \"owner\"]", printed.ToString());
            // Unlike AS_GetRecords, AS_Execute leaves the ref Params as it was sent.
            Assert.Equal("1", parameters);
        }

        [Fact]
        public void ReconnectLogsInAgainAndRetries()
        {
            Login("ana");
            Reopen();
            Assert.Equal(1, server.Progreso(new object[] { "job" }, out dataOut, out error));
            // "ana" at the head of dataOut shows that the new session got a login before the
            // retry.
            Assert.Equal(new object[] { "ana", "job" }, dataOut);
        }

        [Fact]
        public void DisposeReleasesTheChannel()
        {
            Login("ana");
            server.Dispose();
            Assert.Throws<COMException>(() => server.GenerarRMT(new object[] { 1 }));
        }
        #endregion

        #region Argument shaping
        [Fact]
        public void DBNullIsSentAsOneEmptyString()
        {
            Login("ana");
            Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
            // DBNull given in place of the array goes out as one empty string, so the count is 1.
            Assert.Equal(new object[] { "ana", "" }, dataOut);
            Assert.Equal("AS_DataRequest dsp: [\"\"]", server.AS_DataRequest("dsp", DBNull.Value));
        }

        [Fact]
        public void ASGetRecordsWrapsAScalarAndSendsEmptyCommandText()
        {
            Login("ana");
            int recsOut;
            object parameters = 5;
            // The scalar 5 arrives as [5], and the null CommandText arrives as an empty string.
            Assert.Equal("AS_GetRecords dsp: [\"\", [5]]", server.AS_GetRecords("dsp", -1, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal("", parameters);
        }
        #endregion

        #region Faults
        [Fact]
        public void RefusedLoginReturnsOneWithTheServerText()
        {
            Assert.Equal(1, Login(""));
            Assert.Equal("Login refused: no user given", error);
        }

        [Fact]
        public void CastInsideTheTryBecomesCOMException()
        {
            Login("ana");
            COMException e = Assert.Throws<COMException>(() => server.BuscarPathProgramaArreglo("P1", "x", "A", "u1", out dataOut));
            // A string is passed where an array is expected, and the resulting
            // InvalidCastException is reported inside a COMException.
            Assert.Contains("System.InvalidCastException", e.Message);
        }
        #endregion

        #region Lost connection
        [Fact]
        public void RetriedMembersLogInAgain()
        {
            Login("ana");
            int count;
            Reopen();
            object parameters = "01";
            // The lost session does not show, because AS_GetRecords logs in again and retries.
            Assert.Equal("AS_GetRecords dsp: [\"select\", [\"01\"]]", server.AS_GetRecords("dsp", -1, out count, 0, "select", ref parameters, ref ownerData));
        }

        [Fact]
        public void MembersWithoutRetryReportTheSessionExpired()
        {
            Login("ana");
            Reopen();
            Assert.Equal("System.TimeoutException" + Expired, Assert.Throws<COMException>(() => server.Generic(new object[] { "a" }, out dataOut)).Message);
            // Repeats the constructor's Set_Appserver call before logging in again for the second
            // case.
            server.Set_Appserver("localhost", port);
            Login("ana");
            Reopen();
            Assert.Equal("System.TimeoutException  " + Expired, Assert.Throws<COMException>(() => server.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void ProcesarAndProgramLoginReturnZeroWithTheErrorText()
        {
            Login("ana");
            Reopen();
            // Procesar neither retries nor throws: it returns 0, sets dataOut to 0 and puts the
            // failure text in error.
            Assert.Equal(0, server.Procesar(new object[] { "p" }, out dataOut, out error));
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
            server.Set_Appserver("localhost", port);
            Login("ana");
            Reopen();
            // ProgramLogin on a lost session behaves the same way, returning 0 with the text in
            // error.
            Assert.Equal(0, Login("ana"));
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void RefusedStoredLoginMakesTheRetryThrow()
        {
            Login("");
            Reopen();
            COMException e = Assert.Throws<COMException>(() => server.Progreso(new object[] { "job" }, out dataOut, out error));
            // The retry sends the empty user kept from the refused login, so the server's refusal
            // text becomes the exception message.
            Assert.Equal("Login refused: no user given", e.Message);
        }
        #endregion
    }
}
