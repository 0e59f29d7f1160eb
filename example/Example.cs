// Does the COM host's part: creates KNmPaptu, points it at the application server and logs in.
// Usage: mono Example.exe HOST PORT USER PASSWORD
using System;
using KNmPaptuBD;

class Example
{
    static void Main(string[] args)
    {
        using (var app = new KNmPaptu())
        {
            app.Set_Appserver(args[0], args[1]);
            int result = app.ProgramLogin(new object[] { args[2], args[3] }, out object dataOut, out string error);
            Console.WriteLine("ProgramLogin: " + result + " " + error);
            if (result == 0 && string.IsNullOrEmpty(error))
                Console.WriteLine("BuscarFechaServidor: " + app.BuscarFechaServidor());
        }
    }
}
