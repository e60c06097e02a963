/*
 * Connects a KNmIausp client to the host and port given as the first two arguments, logs in with
 * the next two, prints the code, output and error, and reads the server date only after code 0.
 */
using System;
using KNmIauspBD;

// Plays the desktop client: Example.exe HOST PORT USER PASSWORD
class Example
{
    static void Main(string[] args)
    {
        KNmIausp client = new KNmIausp();
        client.Set_Appserver(args[0], args[1]);
        object output;
        string error;
        int result = client.ProgramLogin(new object[] { args[2], args[3] }, out output, out error);
        object[] values = output as object[];
        Console.WriteLine("ProgramLogin: {0} [{1}] {2}", result, values == null ? output : string.Join(", ", values), error);
        if (result == 0) { Console.WriteLine("BuscarFechaServidor: {0}", client.BuscarFechaServidor()); }
        client.Dispose();
    }
}
