// Plays the COM client's part: Example.exe HOST PORT USER
using System;
using KFdEscurBD;

public static class Program
{
    public static void Main(string[] args)
    {
        KFdEscur server = new KFdEscur();
        // args[0] and args[1] give the server's host and port.
        server.Set_Appserver(args[0], args[1]);
        object dataOut;
        string error;
        // The user from args[2] goes as a one-element array, and only a result of 0 leads on to
        // BuscarFechaServidor.
        int code = server.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
        Console.WriteLine("ProgramLogin: " + code + " " + error);
        if (code == 0)
        {
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
        }
        server.Dispose();
    }
}
