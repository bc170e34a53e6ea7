// Does the COM client's part: connect, log in, read the server's date and run one SQL text.
using System;
using KNmParinBD;

namespace Ejemplo
{
    public static class Programa
    {
        public static void Main(string[] args)
        {
            var parin = new KNmParin();
            parin.Set_Appserver(args[0], args[1]);
            object salida;
            string error;
            // ProgramLogin gets its one argument wrapped in an object[]; only a result of zero
            // leads on to the date query and the SQL run.
            int resultado = parin.ProgramLogin(new object[] { args[2] }, out salida, out error);
            Console.WriteLine("ProgramLogin: {0} {1}", resultado, error);
            if (resultado == 0)
            {
                Console.WriteLine("BuscarFechaServidor: {0}", parin.BuscarFechaServidor());
                resultado = parin.EjecutarSQL(new object[] { args[3] }, out salida, out error);
                // salida is cast to object[] and its items are joined with commas, so a non-array
                // result would throw at the cast.
                Console.WriteLine("EjecutarSQL: {0} {1}", resultado, string.Join(", ", (object[])salida));
            }
            // Reached on both the success and failure paths.
            parin.Dispose();
        }
    }
}
