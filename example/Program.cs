/*
 * Runs the KNmIMoic client once against a server and service named on the command line, logging in
 * as the given user before calling each of its members with fixed sample arguments. Each answer is
 * written to the console through Show, which prints nested arrays in braces. The owner and param
 * variables are passed by ref and reused, so what one call writes back is what the next call
 * sends. Set_Appserver has to come first: the tests show that a client used without it fails with
 * a NullReferenceException wrapped in a COMException.
 */
using System;
using System.Linq;
using KNmIMoicBD;

namespace Example
{
    /// <summary>
    /// Usage: Example server[:port] service user. Logs in, makes one call for each job and prints
    /// what comes back.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Formats a value for printing. Null becomes "null", an object[] becomes its elements
        /// formatted recursively and joined with ", " inside braces, and anything else uses
        /// ToString. For example, { "p1", 2 } prints as {p1, 2} and { "a", { "b" } } prints as {a,
        /// {b}}.
        /// </summary>
        private static string Show(object value)
        {
            var items = value as object[];
            return items == null ? (value ?? "null").ToString() : "{" + string.Join(", ", items.Select(Show)) + "}";
        }

        public static void Main(string[] args)
        {
            var app = new KNmIMoic();
            object data, owner = "propietario";
            string error;
            int count;

            // args[0] is server[:port] and args[1] is the service name. With fewer than three
            // arguments, args[2] below throws IndexOutOfRangeException.
            app.Set_Appserver(args[0], args[1]);
            Console.WriteLine("ProgramLogin: " + app.ProgramLogin(new object[] { args[2], "clave" }, out data, out error) + " " + Show(data) + " " + error);

            // param is typed object rather than object[] because it is passed by ref as object. It
            // is reused for AS_Execute with a plain string.
            object param = new object[] { "p1", 2 };
            Console.WriteLine("AS_GetRecords: " + Show(app.AS_GetRecords("dspEmpleados", -1, out count, 0, "select * from empleados", ref param, ref owner)) + " RecsOut=" + count);
            // GetType() is called on the result, which the tests expect to be DBNull.Value rather
            // than null when the server answers null. Here it prints DBNull.
            Console.WriteLine("AS_ApplyUpdates: " + app.AS_ApplyUpdates("dspEmpleados", "delta", 0, out count, ref owner).GetType().Name + " ErrorCount=" + count + " OwnerData=" + Show(owner));
            Console.WriteLine("AS_GetProviderNames: " + Show(app.AS_GetProviderNames()));
            Console.WriteLine("AS_GetParams: " + Show(app.AS_GetParams("dspCargos", ref owner)));
            Console.WriteLine("AS_RowRequest: " + Show(app.AS_RowRequest("dspCargos", "fila 7", 1, ref owner)));
            Console.WriteLine("AS_DataRequest: " + Show(app.AS_DataRequest("dspCargos", new object[] { "dato1", "dato2" })));
            param = "id=10";
            app.AS_Execute("dspEmpleados", "delete from empleados where id = :id", ref param, ref owner);
            Console.WriteLine("AS_Execute: done, Params=" + Show(param));
            Console.WriteLine("Generic: " + app.Generic(new object[] { "funcion", 1, 2 }, out data) + " " + Show(data));
            Console.WriteLine("BuscarFechaServidor: " + app.BuscarFechaServidor());
            app.BuscarPathProgramaArreglo(new object[] { "NOMINA", "CARGOS" }, "parametros", "A", args[2], out data);
            Console.WriteLine("BuscarPathProgramaArreglo: " + Show(data));
            app.ActualizarSalidas("NOMINA");
            Console.WriteLine("ActualizarSalidas: done");
            Console.WriteLine("GenerarRMT: " + app.GenerarRMT(new object[] { "rmt1", "rmt2", "rmt3" }));
            app.AsignaEmpresa(new object[] { "001", "Empresa Uno" });
            Console.WriteLine("AsignaEmpresa: done");
            Console.WriteLine("EjecutarSQL: " + app.EjecutarSQL(new object[] { "select count(*) from empleados", "where activo = 1" }, out data, out error) + " " + Show(data) + " " + error);
            // After Dispose the channel is closed, and the tests expect any further call to fail
            // with a COMException.
            app.Dispose();
        }
    }
}
