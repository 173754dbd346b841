// Stand-in for SQL Server (see Program.cs): one client connection, from PRELOGIN to its last
// request, each request run on this connection's own PostgreSQL session.
using System.Data;
using System.Globalization;
using System.Text;
using Npgsql;
using NpgsqlTypes;

namespace SqlServer
{
    class Sesion(Stream flujo, string pgHost, string pgPuerto)
    {
        private readonly Paquetes paquetes = new Paquetes(flujo);
        private NpgsqlConnection pg;
        private NpgsqlTransaction transaccion;
        private long idTransaccion;

        public async Task Atender()
        {
            if (!await Prelogin() || !await Login())
                return;
            while (await paquetes.Leer() is var (tipo, estado, datos))
            {
                // A connection taken again from the client's pool starts by resetting its session,
                // which ends any transaction left open.
                if ((estado & Paquetes.ReiniciarConexion) != 0 && transaccion != null)
                {
                    // Only the open transaction is rolled back; SQL Server's session reset also
                    // clears temporary tables and SET options, which this PostgreSQL session
                    // keeps.
                    await transaccion.RollbackAsync();
                    transaccion = null;
                }
                var respuesta = new Escritor();
                switch (tipo)
                {
                    case Paquetes.Batch: await Lote(datos, respuesta); break;
                    case Paquetes.Rpc: await Llamada(datos, respuesta); break;
                    case Paquetes.Transaccion: await Transaccion(datos, respuesta); break;
                    // Answers the attention at once without stopping anything, since each request
                    // has already run to its end before the next packet is read; SQL Server
                    // cancels the running request.
                    case Paquetes.Atencion: respuesta.Fin(Escritor.Done, Escritor.DoneAtencion); break;
                    default:
                        respuesta.Mensaje(50000, 16, $"Mensaje TDS 0x{tipo:X2} no soportado").Fin(Escritor.Done, Escritor.DoneError);
                        break;
                }
                await paquetes.Escribir(Paquetes.Respuesta, respuesta.Datos);
            }
        }

        #region Inicio de sesion

        private async Task<bool> Prelogin()
        {
            if (await paquetes.Leer() is not var (tipo, _, _) || tipo != Paquetes.Prelogin)
                return false;
            // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID and MARS, then the terminator.
            byte[][] opciones = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
            var e = new Escritor();
            int desplazamiento = opciones.Length * 5 + 1;
            for (int i = 0; i < opciones.Length; i++)
            {
                e.Byte((byte)i).Byte((byte)(desplazamiento >> 8)).Byte((byte)desplazamiento).Byte(0).Byte((byte)opciones[i].Length);
                desplazamiento += opciones[i].Length;
            }
            e.Byte(0xFF);
            foreach (var opcion in opciones) e.Bytes(opcion);
            await paquetes.Escribir(Paquetes.Respuesta, e.Datos);
            return true;
        }

        /// <summary>LOGIN7: opens the PostgreSQL session as the login's user, password and database.</summary>
        private async Task<bool> Login()
        {
            if (await paquetes.Leer() is not var (tipo, _, datos) || tipo != Paquetes.Login7)
                return false;
            var l = new Lector(datos);
            l.Posicion = 4 + 4;
            int tamanoPaquete = (int)l.UInt();
            // Each field is an offset and a length in characters, read from its place in the header.
            string Campo(int posicion)
            {
                var c = new Lector(datos, posicion);
                int inicio = c.UShort(), largo = c.UShort();
                return Encoding.Unicode.GetString(datos, inicio, largo * 2);
            }
            string usuario = Campo(40), baseDatos = Campo(68);
            // The password travels with each byte's nibbles swapped and XORed with 0xA5.
            var clave = Encoding.Unicode.GetBytes(Campo(44));
            for (int i = 0; i < clave.Length; i++) { int b = clave[i] ^ 0xA5; clave[i] = (byte)((b << 4 | b >> 4) & 0xFF); }

            var respuesta = new Escritor();
            try
            {
                pg = new NpgsqlConnection(new NpgsqlConnectionStringBuilder
                {
                    Host = pgHost, Port = int.Parse(pgPuerto), Username = usuario, Password = Encoding.Unicode.GetString(clave),
                    Database = string.IsNullOrEmpty(baseDatos) ? usuario : baseDatos, Pooling = false,
                }.ConnectionString);
                await pg.OpenAsync();
            }
            catch (Exception ex)
            {
                respuesta.Mensaje(18456, 14, $"Login failed for user '{usuario}'. {ex.Message}").Fin(Escritor.Done, Escritor.DoneError);
                await paquetes.Escribir(Paquetes.Respuesta, respuesta.Datos);
                return false;
            }
            if (tamanoPaquete >= 512 && tamanoPaquete <= 32767)
                paquetes.Tamano = tamanoPaquete;
            respuesta.Entorno(1, pg.Database, "master")
                .Entorno(7, Escritor.Intercalacion, Array.Empty<byte>())
                .Entorno(2, "us_english", "")
                .ConLargo(Escritor.LoginAck, e => e.Byte(1).Bytes(new byte[] { 0x74, 0, 0, 4 }).BVarchar("Microsoft SQL Server").Bytes(new byte[] { 15, 0, 0x07, 0xD0 }))
                .Entorno(4, paquetes.Tamano.ToString(), "4096")
                .Fin(Escritor.Done, 0);
            await paquetes.Escribir(Paquetes.Respuesta, respuesta.Datos);
            return true;
        }

        #endregion

        #region Peticiones

        /// <summary>Transaction manager request: begin (5), commit (7) or roll back (8).</summary>
        private async Task Transaccion(byte[] datos, Escritor respuesta)
        {
            var l = new Lector(datos);
            l.SaltarCabeceras();
            int peticion = l.UShort();
            var descriptor = BitConverter.GetBytes(idTransaccion);
            try
            {
                switch (peticion)
                {
                    case 5:
                        // Only read uncommitted is taken from the request; every other level,
                        // serializable and snapshot included, becomes read committed, unlike SQL
                        // Server, which uses the level asked for.
                        transaccion = await pg.BeginTransactionAsync(l.Byte() == 0x01 ? IsolationLevel.ReadUncommitted : IsolationLevel.ReadCommitted);
                        respuesta.Entorno(8, BitConverter.GetBytes(++idTransaccion), Array.Empty<byte>());
                        break;
                    case 7:
                        await transaccion.CommitAsync();
                        transaccion = null;
                        respuesta.Entorno(9, Array.Empty<byte>(), descriptor);
                        break;
                    case 8:
                        await transaccion.RollbackAsync();
                        transaccion = null;
                        respuesta.Entorno(10, Array.Empty<byte>(), descriptor);
                        break;
                    default:
                        throw new NotSupportedException($"Peticion de transaccion {peticion} no soportada");
                }
                respuesta.Fin(Escritor.Done, 0);
            }
            catch (Exception ex)
            {
                respuesta.Mensaje(50000, 16, ex.Message).Fin(Escritor.Done, Escritor.DoneError);
            }
        }

        /// <summary>SQL batch: the text runs as it is.</summary>
        private async Task Lote(byte[] datos, Escritor respuesta)
        {
            var l = new Lector(datos);
            l.SaltarCabeceras();
            string sql = l.Unicode((datos.Length - l.Posicion) / 2);
            await Ejecutar(sql, new List<NpgsqlParameter>(), respuesta, Escritor.Done, false);
        }

        /// <summary>RPC: sp_executesql, or a stored procedure run as the function of that name.</summary>
        private async Task Llamada(byte[] datos, Escritor respuesta)
        {
            var l = new Lector(datos);
            l.SaltarCabeceras();
            int largoNombre = l.UShort();
            // Of the procedures sent by number only sp_executesql is known; any other runs as a
            // call to a function with an empty name.
            string procedimiento = largoNombre == 0xFFFF ? (l.UShort() == 10 ? "sp_executesql" : "") : l.Unicode(largoNombre);
            l.UShort();
            var parametros = new List<(string nombre, object valor)>();
            try
            {
                while (!l.Fin)
                {
                    string nombre = l.BVarchar().TrimStart('@');
                    // The output bit of the status is not read, so output parameters go in as
                    // plain inputs and no value comes back for them, unlike SQL Server.
                    byte estado = l.Byte();
                    object valor = l.Valor();
                    // A parameter sent as "default" is left out, so the function's default applies.
                    if ((estado & 0x02) == 0)
                        parametros.Add((nombre, valor));
                }
            }
            catch (Exception ex)
            {
                respuesta.Mensaje(50000, 16, ex.Message).Fin(Escritor.DoneProc, Escritor.DoneError);
                return;
            }

            procedimiento = procedimiento.Replace("[", "").Replace("]", "");
            if (procedimiento.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase))
                procedimiento = procedimiento[4..];
            string sql;
            var argumentos = new List<NpgsqlParameter>();
            if (procedimiento.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                // The second parameter, the declaration list, is skipped, so its declared types
                // are not applied and PostgreSQL casts each value instead.
                sql = (string)parametros[0].valor;
                foreach (var (nombre, valor) in parametros.Skip(2))
                    argumentos.Add(Parametro(nombre, valor));
            }
            else
            {
                var lista = new List<string>();
                foreach (var (nombre, valor) in parametros)
                {
                    lista.Add($"\"{nombre.Replace("\"", "\"\"")}\" => @p{argumentos.Count}");
                    argumentos.Add(Parametro("p" + argumentos.Count, valor));
                }
                // Only a dbo schema is dropped and the name is lowercased, so
                // spUpdVerificarEstadoUsuario calls spupdverificarestadousuario; any other schema
                // stays inside the quoted function name.
                sql = $"SELECT * FROM \"{procedimiento.Replace("\"", "\"\"").ToLowerInvariant()}\"({string.Join(", ", lista)})";
            }
            await Ejecutar(sql, argumentos, respuesta, Escritor.DoneProc, true);
        }

        /// <summary>Every value goes as text of unknown type, so PostgreSQL casts it to the declared type.</summary>
        private static NpgsqlParameter Parametro(string nombre, object valor)
        {
            object texto = valor switch
            {
                DBNull => DBNull.Value,
                bool b => b ? "true" : "false",
                DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
                byte[] b => "\\x" + Convert.ToHexString(b),
                IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                _ => valor.ToString(),
            };
            return new NpgsqlParameter(nombre, NpgsqlDbType.Unknown) { Value = texto };
        }

        /// <summary>
        /// Runs the SQL and sends back each result set. Inside a transaction a failed call is rolled
        /// back to a savepoint, so the transaction goes on as it would on SQL Server.
        /// </summary>
        private async Task Ejecutar(string sql, List<NpgsqlParameter> argumentos, Escritor respuesta, byte fin, bool procedimiento)
        {
            byte parcial = procedimiento ? Escritor.DoneInProc : Escritor.Done;
            long filas = 0;
            try
            {
                if (transaccion != null) await transaccion.SaveAsync("tds");
                using (var comando = new NpgsqlCommand(sql, pg, transaccion))
                {
                    comando.Parameters.AddRange(argumentos.ToArray());
                    using var lector = await comando.ExecuteReaderAsync();
                    do
                    {
                        // A function that returns void gives no result set.
                        if (lector.FieldCount == 0 || (lector.FieldCount == 1 && lector.GetDataTypeName(0) == "void"))
                            continue;
                        var columnas = Enumerable.Range(0, lector.FieldCount).Select(i => (lector.GetName(i), lector.GetFieldType(i))).ToList();
                        respuesta.Columnas(columnas);
                        long n = 0;
                        while (await lector.ReadAsync())
                        {
                            var valores = new object[lector.FieldCount];
                            lector.GetValues(valores);
                            respuesta.Bytes(new Escritor().FilaDe(columnas, valores).Datos);
                            n++;
                        }
                        respuesta.Fin(parcial, (ushort)(Escritor.DoneMas | Escritor.DoneCuenta), n);
                    } while (await lector.NextResultAsync());
                    filas = Math.Max(lector.RecordsAffected, 0);
                }
                if (transaccion != null) await transaccion.ReleaseAsync("tds");
                // The return status is always 0, not the value the procedure returns as on SQL
                // Server.
                if (procedimiento) respuesta.Byte(Escritor.ReturnStatus).Int(0);
                respuesta.Fin(fin, Escritor.DoneCuenta, filas);
            }
            catch (Exception ex) when (ex is NpgsqlException || ex is NotSupportedException || ex is InvalidCastException)
            {
                if (transaccion != null) await transaccion.RollbackAsync("tds");
                string mensaje = ex is PostgresException pe ? pe.MessageText : ex.Message;
                // Every failure is reported as error 50000 at severity 16, whatever number SQL
                // Server would give it.
                respuesta.Mensaje(50000, 16, mensaje).Fin(fin, Escritor.DoneError);
            }
        }

        #endregion
    }
}
