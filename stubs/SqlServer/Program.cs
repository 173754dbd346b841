// Stand-in for SQL Server: a TDS listener on 127.0.0.1 that hands every call to PostgreSQL.
// Each TDS connection logs in to PostgreSQL as its login's user, password and database; stored
// procedures run as the PostgreSQL function of the same name with the arguments by name, batches
// and sp_executesql run as SQL, and the transaction requests begin, commit and roll back on that
// connection. Settings: PUERTO_TDS (default 1433), POSTGRES_HOST (127.0.0.1), POSTGRES_PUERTO (5432).
using System.Net;
using System.Net.Sockets;
using SqlServer;

int puerto = int.Parse(Environment.GetEnvironmentVariable("PUERTO_TDS") ?? "1433");
string pgHost = Environment.GetEnvironmentVariable("POSTGRES_HOST") ?? "127.0.0.1";
string pgPuerto = Environment.GetEnvironmentVariable("POSTGRES_PUERTO") ?? "5432";

var escucha = new TcpListener(IPAddress.Loopback, puerto);
escucha.Start();
Console.WriteLine($"TDS en 127.0.0.1:{puerto} -> PostgreSQL {pgHost}:{pgPuerto}");
while (true)
{
    TcpClient cliente = await escucha.AcceptTcpClientAsync();
    _ = Task.Run(async () =>
    {
        using (cliente)
        {
            try { await new Sesion(cliente.GetStream(), pgHost, pgPuerto).Atender(); }
            catch (Exception ex) when (ex is IOException || ex is EndOfStreamException) { }
            catch (Exception ex) { Console.Error.WriteLine(ex); }
        }
    });
}
