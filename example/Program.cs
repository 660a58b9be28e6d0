// Plays the COM client: creates KAcProgp and calls it as a desktop program would.
// Usage: ComClient.exe HOST PORT USER
namespace ComClient
{
    using System;
    using KAcProgpBD;

    class Program
    {
        static int Main(string[] args)
        {
            // KAcProgp is created directly, as a COM client would create it.
            KAcProgp server = new KAcProgp();
            // Set_Appserver comes before any call that reaches the server, and the login must come
            // before the remaining calls.
            server.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            int login = server.ProgramLogin(new object[] { args.Length > 2 ? args[2] : "" }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + error);
            if (login != 0)
            {
                server.Dispose();
                return 1;
            }
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
            int count = server.Generic(new object[] { "NOMINA", 2026 }, out dataOut);
            // dataOut comes back as an object array.
            Console.WriteLine("Generic: " + count + " [" + string.Join(", ", (object[])dataOut) + "]");
            int recsOut;
            object parameters = "01";
            object ownerData = null;
            // The tests expect a scalar Params to go out as a one-item array and to come back as
            // an empty string.
            Console.WriteLine("AS_GetRecords: " + server.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, "select * from empleados where cod_empr = :empr", ref parameters, ref ownerData) + ", " + recsOut + " record(s)");
            Console.WriteLine("AS_GetProviderNames: " + server.AS_GetProviderNames());
            server.Dispose();
            return 0;
        }
    }
}
