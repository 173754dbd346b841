// Stand-in for SQL Server (see Program.cs): TDS packets, and the reading and writing of the
// values and tokens that SqlClient sends and expects.
using System.Buffers.Binary;
using System.Text;

namespace SqlServer
{
    /// <summary>Whole TDS messages over a stream: packets joined on read, split on write.</summary>
    class Paquetes(Stream flujo)
    {
        public const byte Batch = 0x01, Rpc = 0x03, Atencion = 0x06, Respuesta = 0x04, Login7 = 0x10, Transaccion = 0x0E, Prelogin = 0x12;
        public const byte FinDeMensaje = 0x01, ReiniciarConexion = 0x08;
        public int Tamano = 4096;

        /// <summary>The next message: its type, the status of its first packet and its payload; null at the end of the stream.</summary>
        public async Task<(byte tipo, byte estado, byte[] datos)?> Leer()
        {
            var datos = new MemoryStream();
            byte tipo = 0, estado = 0;
            var cabecera = new byte[8];
            for (bool primero = true; ; primero = false)
            {
                if (!await LeerExacto(cabecera, primero))
                    return null;
                int largo = BinaryPrimitives.ReadUInt16BigEndian(cabecera.AsSpan(2));
                var cuerpo = new byte[largo - 8];
                await LeerExacto(cuerpo, false);
                datos.Write(cuerpo);
                if (primero) { tipo = cabecera[0]; estado = cabecera[1]; }
                if ((cabecera[1] & FinDeMensaje) != 0)
                    return (tipo, estado, datos.ToArray());
            }
        }

        private async Task<bool> LeerExacto(byte[] buffer, bool finPermitido)
        {
            int leido = 0;
            while (leido < buffer.Length)
            {
                int n = await flujo.ReadAsync(buffer.AsMemory(leido));
                if (n == 0)
                {
                    if (finPermitido && leido == 0) return false;
                    throw new EndOfStreamException();
                }
                leido += n;
            }
            return true;
        }

        public async Task Escribir(byte tipo, byte[] datos)
        {
            int porPaquete = Tamano - 8, id = 1;
            for (int inicio = 0; inicio < datos.Length || inicio == 0; inicio += porPaquete)
            {
                int n = Math.Min(porPaquete, datos.Length - inicio);
                var paquete = new byte[n + 8];
                paquete[0] = tipo;
                paquete[1] = (byte)(inicio + n >= datos.Length ? FinDeMensaje : 0);
                BinaryPrimitives.WriteUInt16BigEndian(paquete.AsSpan(2), (ushort)(n + 8));
                // Header bytes 4 and 5, the SPID, stay zero in this stub, while SQL Server puts
                // the session's process id there.
                paquete[6] = (byte)id++;
                Array.Copy(datos, inicio, paquete, 8, n);
                await flujo.WriteAsync(paquete);
                if (n == 0) break;
            }
            await flujo.FlushAsync();
        }
    }

    /// <summary>Reads the little-endian fields of a request payload.</summary>
    class Lector(byte[] datos, int posicion = 0)
    {
        static Lector() { Encoding.RegisterProvider(CodePagesEncodingProvider.Instance); }

        public int Posicion = posicion;
        public bool Fin => Posicion >= datos.Length;
        public byte Byte() => datos[Posicion++];
        public ushort UShort() { var v = BinaryPrimitives.ReadUInt16LittleEndian(datos.AsSpan(Posicion)); Posicion += 2; return v; }
        public uint UInt() { var v = BinaryPrimitives.ReadUInt32LittleEndian(datos.AsSpan(Posicion)); Posicion += 4; return v; }
        public ulong ULong() { var v = BinaryPrimitives.ReadUInt64LittleEndian(datos.AsSpan(Posicion)); Posicion += 8; return v; }
        public byte[] Bytes(int n) { var v = datos.AsSpan(Posicion, n).ToArray(); Posicion += n; return v; }
        public string Unicode(int caracteres) => Encoding.Unicode.GetString(Bytes(caracteres * 2));
        public string BVarchar() => Unicode(Byte());

        /// <summary>Skips ALL_HEADERS, which starts every batch, RPC and transaction request.</summary>
        public void SaltarCabeceras() { int inicio = Posicion; Posicion = inicio + (int)UInt(); }

        /// <summary>A TYPE_INFO and the value after it, as a .NET value (DBNull for NULL).</summary>
        public object Valor()
        {
            byte tipo = Byte();
            switch (tipo)
            {
                case 0x30: return Byte();
                case 0x32: return Byte() != 0;
                case 0x34: return (short)UShort();
                case 0x38: return (int)UInt();
                case 0x7F: return (long)ULong();
                case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x6E: case 0x24:
                    {
                        Byte();
                        int largo = Byte();
                        if (largo == 0) return DBNull.Value;
                        var b = Bytes(largo);
                        return tipo switch
                        {
                            0x26 => largo switch { 1 => (object)(int)b[0], 2 => (int)BitConverter.ToInt16(b), 4 => BitConverter.ToInt32(b), _ => BitConverter.ToInt64(b) },
                            0x68 => b[0] != 0,
                            0x6D => largo == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b),
                            0x6F => largo == 4
                                ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b)).AddMinutes(BitConverter.ToUInt16(b, 2))
                                : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b)).AddMilliseconds(BitConverter.ToUInt32(b, 4) * 10 / 3.0),
                            0x6E => (largo == 4 ? BitConverter.ToInt32(b) : ((long)BitConverter.ToInt32(b) << 32) | BitConverter.ToUInt32(b, 4)) / 10000m,
                            _ => new Guid(b),
                        };
                    }
                case 0x6A: case 0x6C:
                    {
                        Byte(); Byte(); int escala = Byte();
                        int largo = Byte();
                        if (largo == 0) return DBNull.Value;
                        bool positivo = Byte() == 1;
                        var magnitud = new System.Numerics.BigInteger(Bytes(largo - 1), isUnsigned: true);
                        decimal valor = (decimal)magnitud / (decimal)Math.Pow(10, escala);
                        return positivo ? valor : -valor;
                    }
                case 0x28:
                    {
                        int largo = Byte();
                        if (largo == 0) return DBNull.Value;
                        var b = Bytes(3);
                        return new DateTime(1, 1, 1).AddDays(b[0] | b[1] << 8 | b[2] << 16);
                    }
                case 0x29: case 0x2A: case 0x2B:
                    {
                        int escala = Byte(), largo = Byte();
                        if (largo == 0) return DBNull.Value;
                        var b = Bytes(largo);
                        int bytesHora = escala <= 2 ? 3 : escala <= 4 ? 4 : 5;
                        long unidades = 0;
                        for (int i = bytesHora - 1; i >= 0; i--) unidades = unidades << 8 | b[i];
                        var hora = TimeSpan.FromTicks(unidades * (long)Math.Pow(10, 7 - escala));
                        if (tipo == 0x29) return hora;
                        // For 0x2B (datetimeoffset) the two trailing offset bytes are read but
                        // never applied, so a plain DateTime comes back. SQL Server keeps the
                        // offset with the value.
                        int dias = b[bytesHora] | b[bytesHora + 1] << 8 | b[bytesHora + 2] << 16;
                        return new DateTime(1, 1, 1).AddDays(dias).Add(hora);
                    }
                case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD:
                    {
                        int maximo = UShort();
                        Encoding codificacion = null;
                        if (tipo == 0xE7 || tipo == 0xEF) { Bytes(5); codificacion = Encoding.Unicode; }
                        else if (tipo == 0xA7 || tipo == 0xAF) { Bytes(5); codificacion = Encoding.GetEncoding(1252); }
                        byte[] b;
                        if (maximo == 0xFFFF)
                        {
                            if (ULong() == ulong.MaxValue) return DBNull.Value;
                            var partes = new MemoryStream();
                            for (uint parte; (parte = UInt()) != 0;) partes.Write(Bytes((int)parte));
                            b = partes.ToArray();
                        }
                        else
                        {
                            int largo = UShort();
                            if (largo == 0xFFFF) return DBNull.Value;
                            b = Bytes(largo);
                        }
                        return codificacion == null ? b : codificacion.GetString(b);
                    }
                default:
                    // Any other TYPE_INFO throws in this stub, for example xml, sql_variant, text,
                    // image or table-valued parameters, while SQL Server accepts them.
                    throw new NotSupportedException($"Tipo TDS 0x{tipo:X2} no soportado por el reemplazo de SQL Server");
            }
        }
    }

    /// <summary>Builds the tokens of a response.</summary>
    class Escritor
    {
        public const byte Error = 0xAA, LoginAck = 0xAD, EnvChange = 0xE3, ColMetadata = 0x81, Fila = 0xD1,
            ReturnStatus = 0x79, Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
        public const ushort DoneMas = 0x01, DoneError = 0x02, DoneCuenta = 0x10, DoneAtencion = 0x20;
        /// <summary>SQL_Latin1_General_CP1_CI_AS.</summary>
        public static readonly byte[] Intercalacion = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private readonly MemoryStream m = new MemoryStream();
        public byte[] Datos => m.ToArray();
        public int Largo => (int)m.Length;

        public Escritor Byte(byte v) { m.WriteByte(v); return this; }
        public Escritor Bytes(byte[] v) { m.Write(v); return this; }
        public Escritor UShort(int v) { Span<byte> b = stackalloc byte[2]; BinaryPrimitives.WriteUInt16LittleEndian(b, (ushort)v); m.Write(b); return this; }
        public Escritor Int(int v) { Span<byte> b = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(b, v); m.Write(b); return this; }
        public Escritor Long(long v) { Span<byte> b = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(b, v); m.Write(b); return this; }
        public Escritor BVarchar(string v) { Byte((byte)v.Length); return Bytes(Encoding.Unicode.GetBytes(v)); }
        public Escritor UsVarchar(string v) { UShort(v.Length); return Bytes(Encoding.Unicode.GetBytes(v)); }

        /// <summary>A token whose body starts with its 16-bit length.</summary>
        public Escritor ConLargo(byte token, Action<Escritor> cuerpo)
        {
            var e = new Escritor();
            cuerpo(e);
            Byte(token).UShort(e.Largo);
            return Bytes(e.Datos);
        }

        public Escritor Fin(byte token, ushort estado, long filas = 0) => Byte(token).UShort(estado).UShort(0).Long(filas);

        public Escritor Mensaje(int numero, byte clase, string texto) =>
            ConLargo(Error, e => e.Int(numero).Byte(1).Byte(clase).UsVarchar(texto.Length > 4000 ? texto[..4000] : texto)
                .BVarchar("localhost").BVarchar("").Int(1));

        public Escritor Entorno(byte tipo, byte[] nuevo, byte[] anterior) =>
            ConLargo(EnvChange, e => e.Byte(tipo).Byte((byte)nuevo.Length).Bytes(nuevo).Byte((byte)anterior.Length).Bytes(anterior));

        public Escritor Entorno(byte tipo, string nuevo, string anterior) =>
            ConLargo(EnvChange, e => e.Byte(tipo).BVarchar(nuevo).BVarchar(anterior));

        /// <summary>COLMETADATA: strings as nvarchar(max), integers, bits, datetimes and floats.</summary>
        public Escritor Columnas(IList<(string nombre, Type tipo)> columnas)
        {
            Byte(ColMetadata).UShort(columnas.Count);
            foreach (var (nombre, tipo) in columnas)
            {
                Int(0).UShort(0x0001);
                if (tipo == typeof(int) || tipo == typeof(short) || tipo == typeof(byte)) Byte(0x26).Byte(4);
                else if (tipo == typeof(long)) Byte(0x26).Byte(8);
                else if (tipo == typeof(bool)) Byte(0x68).Byte(1);
                else if (tipo == typeof(DateTime)) Byte(0x6F).Byte(8);
                else if (tipo == typeof(double) || tipo == typeof(float) || tipo == typeof(decimal)) Byte(0x6D).Byte(8);
                else Byte(0xE7).UShort(0xFFFF).Bytes(Intercalacion);
                BVarchar(nombre);
            }
            return this;
        }

        public Escritor FilaDe(IList<(string nombre, Type tipo)> columnas, object[] valores)
        {
            Byte(Fila);
            for (int i = 0; i < valores.Length; i++)
            {
                object v = valores[i];
                Type tipo = columnas[i].tipo;
                bool nulo = v == null || v is DBNull;
                if (tipo == typeof(int) || tipo == typeof(short) || tipo == typeof(byte)) { if (nulo) Byte(0); else Byte(4).Int(Convert.ToInt32(v)); }
                else if (tipo == typeof(long)) { if (nulo) Byte(0); else Byte(8).Long((long)v); }
                else if (tipo == typeof(bool)) { if (nulo) Byte(0); else Byte(1).Byte((byte)((bool)v ? 1 : 0)); }
                else if (tipo == typeof(DateTime))
                {
                    if (nulo) { Byte(0); continue; }
                    var fecha = (DateTime)v;
                    var inicio = new DateTime(1900, 1, 1);
                    Byte(8).Int((fecha.Date - inicio).Days).Int((int)Math.Round(fecha.TimeOfDay.TotalMilliseconds * 3 / 10));
                }
                else if (tipo == typeof(double) || tipo == typeof(float) || tipo == typeof(decimal)) { if (nulo) Byte(0); else Byte(8).Long(BitConverter.DoubleToInt64Bits(Convert.ToDouble(v))); }
                else
                {
                    // nvarchar(max) travels as one chunk after its total length, then a zero length.
                    if (nulo) { Long(-1); continue; }
                    byte[] texto = Encoding.Unicode.GetBytes(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
                    Long(texto.Length);
                    if (texto.Length > 0) Int(texto.Length).Bytes(texto);
                    Int(0);
                }
            }
            return this;
        }
    }
}
