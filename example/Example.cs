// The library's example: Example.exe HOST PORT USER PASSWORD, against a running application
// server. It logs in, makes each other call of KEdPmias once and prints every answer.
using System;
using KEdPmiasBD;

namespace Example
{
    public static class Example
    {
        /// <summary>
        /// Turns a value into one line of text, recursing into nested object arrays: null gives
        /// "null", an object[] gives its items in braces, and anything else gives its ToString().
        /// For example, new object[] { 1, new object[] { "a" } } prints as "{ 1, { a } }".
        /// </summary>
        private static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            if (arreglo == null)
                return valor == null ? "null" : valor.ToString();
            string[] partes = Array.ConvertAll(arreglo, Texto);
            return "{ " + string.Join(", ", partes) + " }";
        }

        public static void Main(string[] args)
        {
            KEdPmias pmias = new KEdPmias();
            // args[0] is the host and args[1] the port; with fewer than four arguments the args
            // indexing throws IndexOutOfRangeException before any call is made.
            pmias.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            // The user and password travel as one object array; a result of 0 is taken as a
            // successful login.
            int login = pmias.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + Texto(datos) + " " + error);
            // On a refused login, the connection is released and the program ends without making
            // the other calls.
            if (login != 0)
            {
                pmias.Dispose();
                return;
            }

            int cuenta;
            // owner is passed by ref to every provider call, so whatever one call hands back goes
            // into the next.
            object owner = "owner";
            object resultado = pmias.AS_ApplyUpdates("clientes", new object[] { 1, "Ana" }, 0, out cuenta, ref owner);
            Console.WriteLine("AS_ApplyUpdates: " + Texto(resultado) + " errors " + cuenta);
            // Params is typed object because AS_GetRecords takes it as ref object; the same
            // variable gets a new array before AS_Execute.
            object parametros = new object[] { "p1" };
            resultado = pmias.AS_GetRecords("clientes", -1, out cuenta, 0, "select", ref parametros, ref owner);
            Console.WriteLine("AS_GetRecords: " + Texto(resultado) + " records " + cuenta);
            Console.WriteLine("AS_GetProviderNames: " + Texto(pmias.AS_GetProviderNames()));
            Console.WriteLine("AS_DataRequest: " + Texto(pmias.AS_DataRequest("clientes", new object[] { "dato" })));
            Console.WriteLine("AS_GetParams: " + Texto(pmias.AS_GetParams("clientes", ref owner)));
            Console.WriteLine("AS_RowRequest: " + Texto(pmias.AS_RowRequest("clientes", new object[] { 1 }, 2, ref owner)));
            parametros = new object[] { "p2" };
            pmias.AS_Execute("clientes", "update", ref parametros, ref owner);
            // AS_Execute returns nothing, so the only output shown is what comes back in
            // parametros.
            Console.WriteLine("AS_Execute: " + Texto(parametros));
            // cuenta is reused here to hold the count that Generic returns.
            cuenta = pmias.Generic(new object[] { "a", "b" }, out datos);
            Console.WriteLine("Generic: " + cuenta + " " + Texto(datos));
            Console.WriteLine("BuscarFechaServidor: " + pmias.BuscarFechaServidor());
            pmias.ActualizarSalidas("PROG01");
            Console.WriteLine("ActualizarSalidas: done");
            pmias.BuscarPathProgramaArreglo(new object[] { "PROG01" }, "params", "A", "user", out datos);
            Console.WriteLine("BuscarPathProgramaArreglo: " + Texto(datos));
            Console.WriteLine("GenerarRMT: " + pmias.GenerarRMT(new object[] { "r1", "r2", "r3" }));
            pmias.AsignaEmpresa(new object[] { "EMP01" });
            Console.WriteLine("AsignaEmpresa: done");
            cuenta = pmias.EjecutarSQL(new object[] { "select 1" }, out datos, out error);
            Console.WriteLine("EjecutarSQL: " + cuenta + " " + Texto(datos) + " error '" + error + "'");
            pmias.Dispose();
            Console.WriteLine("Dispose: done");
        }
    }
}
