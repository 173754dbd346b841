-- Base de datos de 002 y 004 (PostgreSQL): el almacen de empleados ("BD X", columnas USUEMP...)
-- y SIEWEB (usuarios USU..., grupos GRU..., usuarios por grupo USUGRU..., horarios HORUSU...).
-- Cada procedimiento almacenado que el codigo llama es una funcion del mismo nombre, con los
-- parametros nombrados como el codigo los envia; las columnas conservan las mayusculas con que el
-- codigo las lee.

--region Tablas

CREATE TABLE usuarioempleado (
    "USUEMPIdEmpleado"              varchar(20) PRIMARY KEY,
    "USUEMPCodigoEmpleado"          varchar(10) UNIQUE,
    "USUEMPFechaCambio"             timestamp,
    "USUEMPFechaRegistro"           timestamp,
    "USUEMPTipoRegistro"            int,
    "USUEMPIdEstadoEmpleado"        varchar(1),
    "USUEMPFechaIngresoEmpleado"    timestamp,
    "USUEMPCambioCargo"             varchar(1),
    "USUEMPMacroProceso"            varchar(5),
    "USUEMPMacroProcesoDescripcion" varchar(30),
    "USUEMPProceso"                 varchar(10),
    "USUEMPProcesoDescripcion"      varchar(30),
    "USUEMPSubproceso"              varchar(5),
    "USUEMPSubprocesoDescripcion"   varchar(30),
    "USUEMPIdCargoServ"             varchar(6),
    "USUEMPNombreCargoServ"         varchar(30),
    "USUEMPIdPais"                  varchar(3),
    "USUEMPIdCiudad"                varchar(30),
    "USUEMPCentroCosto"             varchar(12),
    "USUEMPCentroCostoDescripcion"  varchar(30),
    "USUEMPEmpresa"                 varchar(10),
    "USUEMPEstablecimiento"         varchar(12),
    "USUEMPNombre"                  varchar(30),
    "USUEMPPrimerApellido"          varchar(30),
    "USUEMPSegundoApellido"         varchar(30),
    "USUEMPDireccionEmpleado"       varchar(55),
    "USUEMPTelefonoEmpleado"        varchar(24),
    "USUEMPEmailEmpleado"           varchar(70)
);

CREATE TABLE usuarios (
    "USUcodigo"                varchar(10) PRIMARY KEY,
    "USUidentificacion"        varchar(20),
    "USUnombre"                varchar(50),
    "USUapellidos"             varchar(35),
    "USUcontrasena"            varchar(50),
    "USUcontrasena2"           varchar(50),
    "USUcaducidad"             timestamp,
    "USUCambioContrasena"      boolean,
    "USUBloqueado"             boolean,
    "UsuCambioDias"            varchar(2),
    "USUFechaIng"              timestamp,
    "Usups"                    varchar(9),
    "USUestado"                char(3),
    "USUcatestado"             varchar(10),
    "USUarea"                  char(3),
    "USUidcliente"             varchar(30),
    "USUcorreo"                varchar(50),
    "USUdesactivar"            boolean,
    "USUfechaInicioDesactivar" timestamp,
    "USUfechaFinalDesactivar"  timestamp
);

CREATE TABLE grupos (
    "GRUcodigo"      varchar(20) PRIMARY KEY,
    "GRUdescripcion" varchar(50) NOT NULL
);

CREATE TABLE usuariosgrupos (
    "USUGRUusuario" varchar(10) REFERENCES usuarios ("USUcodigo"),
    "USUGRUgrupo"   varchar(20) REFERENCES grupos ("GRUcodigo"),
    PRIMARY KEY ("USUGRUusuario", "USUGRUgrupo")
);

CREATE TABLE horariousuario (
    "HORUSUusuario"     varchar(20) REFERENCES usuarios ("USUcodigo"),
    "HORUSUdia"         char(1),
    "HORUSUhorainicial" int,
    "HORUSUhorafinal"   int,
    PRIMARY KEY ("HORUSUusuario", "HORUSUdia")
);

INSERT INTO grupos VALUES
    ('ADMIN', 'Administradores'),
    ('CARTERA', 'Cartera'),
    ('CONSULTA', 'Consulta'),
    ('VENTAS', 'Ventas');

--endregion

--region Almacen de empleados (UsuarioBD)

CREATE FUNCTION spSelGUWCFUsuarioEmpleadoIdentificacion("USUEMPCodigoEmpleado" varchar) RETURNS TABLE ("USUEMPIdEmpleado" varchar)
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    RETURN QUERY SELECT e."USUEMPIdEmpleado" FROM usuarioempleado e WHERE e."USUEMPCodigoEmpleado" = "USUEMPCodigoEmpleado";
END $$;

CREATE FUNCTION spSelGUWCFUsuarioEmpleadoCodigo("USUEMPIdEmpleado" varchar) RETURNS TABLE ("USUEMPCodigoEmpleado" varchar)
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    RETURN QUERY SELECT e."USUEMPCodigoEmpleado" FROM usuarioempleado e WHERE e."USUEMPIdEmpleado" = "USUEMPIdEmpleado";
END $$;

CREATE FUNCTION spSelGUWCFUsuarioEmpleado("USUEMPCodigoEmpleado" varchar) RETURNS SETOF usuarioempleado
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    RETURN QUERY SELECT e.* FROM usuarioempleado e WHERE e."USUEMPCodigoEmpleado" = "USUEMPCodigoEmpleado";
END $$;

-- Existe el empleado si su fila se encuentra.
CREATE FUNCTION spSelGUWCFUsuarioEmpleadoExiste("USUEMPCodigoEmpleado" varchar) RETURNS SETOF usuarioempleado
LANGUAGE sql AS $$
    SELECT * FROM spSelGUWCFUsuarioEmpleado($1);
$$;

CREATE FUNCTION spInsGUWCFUsuarioEmpleado(
    "USUEMPIdEmpleado" varchar, "USUEMPTipoRegistro" int, "USUEMPIdEstadoEmpleado" varchar, "USUEMPCambioCargo" varchar,
    "USUEMPIdPais" varchar, "USUEMPIdCiudad" varchar, "USUEMPEmpresa" varchar, "USUEMPEstablecimiento" varchar,
    "USUEMPNombre" varchar, "USUEMPPrimerApellido" varchar, "USUEMPSegundoApellido" varchar,
    "USUEMPDireccionEmpleado" varchar, "USUEMPTelefonoEmpleado" varchar, "USUEMPEmailEmpleado" varchar,
    "USUEMPFechaCambio" timestamp, "USUEMPMacroProceso" varchar, "USUEMPMacroProcesoDescripcion" varchar,
    "USUEMPProceso" varchar, "USUEMPProcesoDescripcion" varchar, "USUEMPSubproceso" varchar,
    "USUEMPSubprocesoDescripcion" varchar, "USUEMPIdCargoServ" varchar, "USUEMPNombreCargoServ" varchar,
    "USUEMPCentroCosto" varchar, "USUEMPCentroCostoDescripcion" varchar, "USUEMPFechaRegistro" timestamp,
    "USUEMPFechaIngresoEmpleado" timestamp, "USUEMPCodigoEmpleado" varchar) RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    INSERT INTO usuarioempleado VALUES (
        "USUEMPIdEmpleado", "USUEMPCodigoEmpleado", "USUEMPFechaCambio", "USUEMPFechaRegistro", "USUEMPTipoRegistro",
        "USUEMPIdEstadoEmpleado", "USUEMPFechaIngresoEmpleado", "USUEMPCambioCargo", "USUEMPMacroProceso",
        "USUEMPMacroProcesoDescripcion", "USUEMPProceso", "USUEMPProcesoDescripcion", "USUEMPSubproceso",
        "USUEMPSubprocesoDescripcion", "USUEMPIdCargoServ", "USUEMPNombreCargoServ", "USUEMPIdPais", "USUEMPIdCiudad",
        "USUEMPCentroCosto", "USUEMPCentroCostoDescripcion", "USUEMPEmpresa", "USUEMPEstablecimiento", "USUEMPNombre",
        "USUEMPPrimerApellido", "USUEMPSegundoApellido", "USUEMPDireccionEmpleado", "USUEMPTelefonoEmpleado",
        "USUEMPEmailEmpleado");
END $$;

CREATE FUNCTION spUpdGUWCFUsuarioEmpleado(
    "USUEMPIdEmpleado" varchar, "USUEMPTipoRegistro" int, "USUEMPIdEstadoEmpleado" varchar, "USUEMPCambioCargo" varchar,
    "USUEMPIdPais" varchar, "USUEMPIdCiudad" varchar, "USUEMPEmpresa" varchar, "USUEMPEstablecimiento" varchar,
    "USUEMPNombre" varchar, "USUEMPPrimerApellido" varchar, "USUEMPSegundoApellido" varchar,
    "USUEMPDireccionEmpleado" varchar, "USUEMPTelefonoEmpleado" varchar, "USUEMPEmailEmpleado" varchar) RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    UPDATE usuarioempleado e SET
        "USUEMPTipoRegistro" = "USUEMPTipoRegistro", "USUEMPIdEstadoEmpleado" = "USUEMPIdEstadoEmpleado",
        "USUEMPCambioCargo" = "USUEMPCambioCargo", "USUEMPIdPais" = "USUEMPIdPais", "USUEMPIdCiudad" = "USUEMPIdCiudad",
        "USUEMPEmpresa" = "USUEMPEmpresa", "USUEMPEstablecimiento" = "USUEMPEstablecimiento", "USUEMPNombre" = "USUEMPNombre",
        "USUEMPPrimerApellido" = "USUEMPPrimerApellido", "USUEMPSegundoApellido" = "USUEMPSegundoApellido",
        "USUEMPDireccionEmpleado" = "USUEMPDireccionEmpleado", "USUEMPTelefonoEmpleado" = "USUEMPTelefonoEmpleado",
        "USUEMPEmailEmpleado" = "USUEMPEmailEmpleado", "USUEMPFechaCambio" = now()
    WHERE e."USUEMPIdEmpleado" = "USUEMPIdEmpleado";
    IF NOT FOUND THEN
        RAISE EXCEPTION 'El empleado % no existe', "USUEMPIdEmpleado";
    END IF;
END $$;

CREATE FUNCTION spUpdGUWCFUsuarioEmpleadoTransferencia(
    "USUEMPIdEmpleado" varchar, "USUEMPTipoRegistro" int, "USUEMPIdEstadoEmpleado" varchar, "USUEMPCambioCargo" varchar,
    "USUEMPMacroProceso" varchar, "USUEMPMacroProcesoDescripcion" varchar, "USUEMPProceso" varchar,
    "USUEMPProcesoDescripcion" varchar, "USUEMPSubproceso" varchar, "USUEMPSubprocesoDescripcion" varchar,
    "USUEMPIdCargoServ" varchar, "USUEMPNombreCargoServ" varchar, "USUEMPEstablecimiento" varchar) RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    UPDATE usuarioempleado e SET
        "USUEMPTipoRegistro" = "USUEMPTipoRegistro", "USUEMPIdEstadoEmpleado" = "USUEMPIdEstadoEmpleado",
        "USUEMPCambioCargo" = "USUEMPCambioCargo", "USUEMPMacroProceso" = "USUEMPMacroProceso",
        "USUEMPMacroProcesoDescripcion" = "USUEMPMacroProcesoDescripcion", "USUEMPProceso" = "USUEMPProceso",
        "USUEMPProcesoDescripcion" = "USUEMPProcesoDescripcion", "USUEMPSubproceso" = "USUEMPSubproceso",
        "USUEMPSubprocesoDescripcion" = "USUEMPSubprocesoDescripcion", "USUEMPIdCargoServ" = "USUEMPIdCargoServ",
        "USUEMPNombreCargoServ" = "USUEMPNombreCargoServ", "USUEMPEstablecimiento" = "USUEMPEstablecimiento",
        "USUEMPFechaCambio" = now()
    WHERE e."USUEMPIdEmpleado" = "USUEMPIdEmpleado";
    IF NOT FOUND THEN
        RAISE EXCEPTION 'El empleado % no existe', "USUEMPIdEmpleado";
    END IF;
END $$;

CREATE FUNCTION spUpdGUWCFUsuarioEmpleadoEstado("USUEMPIdEmpleado" varchar, "USUEMPIdEstadoEmpleado" varchar) RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    UPDATE usuarioempleado e SET "USUEMPIdEstadoEmpleado" = "USUEMPIdEstadoEmpleado", "USUEMPFechaCambio" = now()
    WHERE e."USUEMPIdEmpleado" = "USUEMPIdEmpleado";
    IF NOT FOUND THEN
        RAISE EXCEPTION 'El empleado % no existe', "USUEMPIdEmpleado";
    END IF;
END $$;

CREATE FUNCTION spUpdGUWCFUsuarioEmpleadoRetiro("USUEMPIdEmpleado" varchar, "USUEMPTipoRegistro" int, "USUEMPIdEstadoEmpleado" varchar) RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    UPDATE usuarioempleado e SET "USUEMPTipoRegistro" = "USUEMPTipoRegistro", "USUEMPIdEstadoEmpleado" = "USUEMPIdEstadoEmpleado",
        "USUEMPFechaCambio" = now()
    WHERE e."USUEMPIdEmpleado" = "USUEMPIdEmpleado";
    IF NOT FOUND THEN
        RAISE EXCEPTION 'El empleado % no existe', "USUEMPIdEmpleado";
    END IF;
END $$;

--endregion

--region SIEWEB: usuarios (UsuarioBDSieweb)

CREATE FUNCTION spSelExisteUsuario("UsrNombre" varchar) RETURNS TABLE ("USUcodigo" varchar)
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    RETURN QUERY SELECT u."USUcodigo" FROM usuarios u WHERE u."USUcodigo" = "UsrNombre";
END $$;

CREATE FUNCTION spSelGUWCFUsuarioIdentificacion("USUCodigo" varchar) RETURNS TABLE ("USUidentificacion" varchar)
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    RETURN QUERY SELECT u."USUidentificacion" FROM usuarios u WHERE u."USUcodigo" = "USUCodigo";
END $$;

CREATE FUNCTION spSelGUWCFUsuarioCodigo("USUIdentificacion" varchar) RETURNS TABLE ("USUCodigo" varchar)
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    RETURN QUERY SELECT u."USUcodigo" FROM usuarios u WHERE u."USUidentificacion" = "USUIdentificacion";
END $$;

-- Datos basicos de los usuarios, sin sus contrasenas. @UsrCriterio 'TODOS' lista los usuarios cuya
-- columna @usrColumna se parece (LIKE, sin distinguir mayusculas) a @Usucodigo; otro criterio pide
-- que sea igual.
CREATE FUNCTION spSelGUWCFUsuarios("UsrCriterio" varchar, "Usucodigo" varchar, "usrColumna" varchar)
RETURNS TABLE ("USUcodigo" varchar, "USUidentificacion" varchar, "USUnombre" varchar, "USUapellidos" varchar,
    "USUcaducidad" timestamp, "USUCambioContrasena" boolean, "USUBloqueado" boolean, "UsuCambioDias" varchar,
    "USUFechaIng" timestamp, "Usups" varchar, "USUestado" char(3), "USUcatestado" varchar, "USUarea" char(3),
    "USUidcliente" varchar, "USUcorreo" varchar, "USUdesactivar" boolean, "USUfechaInicioDesactivar" timestamp,
    "USUfechaFinalDesactivar" timestamp)
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    IF lower("usrColumna") NOT IN ('usucodigo', 'usuidentificacion', 'usunombre', 'usuapellidos', 'usucorreo') THEN
        RAISE EXCEPTION 'Columna de busqueda no valida: %', "usrColumna";
    END IF;
    RETURN QUERY SELECT u."USUcodigo", u."USUidentificacion", u."USUnombre", u."USUapellidos", u."USUcaducidad",
        u."USUCambioContrasena", u."USUBloqueado", u."UsuCambioDias", u."USUFechaIng", u."Usups", u."USUestado",
        u."USUcatestado", u."USUarea", u."USUidcliente", u."USUcorreo", u."USUdesactivar",
        u."USUfechaInicioDesactivar", u."USUfechaFinalDesactivar"
    FROM usuarios u, LATERAL (SELECT CASE lower("usrColumna")
            WHEN 'usucodigo' THEN u."USUcodigo" WHEN 'usuidentificacion' THEN u."USUidentificacion"
            WHEN 'usunombre' THEN u."USUnombre" WHEN 'usuapellidos' THEN u."USUapellidos"
            ELSE u."USUcorreo" END AS valor) c
    WHERE CASE WHEN upper("UsrCriterio") = 'TODOS' THEN c.valor ILIKE "Usucodigo" ELSE c.valor = "Usucodigo" END
    ORDER BY u."USUcodigo";
END $$;

CREATE FUNCTION spInsGUWCFUsuarios(
    "UsuCodigo" varchar, "UsuApellidos" varchar, "UsuCaducidad" timestamp, "UsuCambioContrasena" boolean,
    "UsuBloqueado" boolean, "UsuCambioDias" varchar, "UsuPS" varchar, "USUestado" varchar, "USUcatestado" varchar,
    "USUarea" varchar, "USUidcliente" varchar, "USUcorreo" varchar, "USUdesactivar" boolean,
    "USUfechaInicioDesactivar" timestamp, "USUfechaFinalDesactivar" timestamp, "UsuContrasena" varchar,
    "UsuContrasena2" varchar, "UsuNombre" varchar, "USUidentificacion" varchar) RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    INSERT INTO usuarios ("USUcodigo", "USUidentificacion", "USUnombre", "USUapellidos", "USUcontrasena", "USUcontrasena2",
        "USUcaducidad", "USUCambioContrasena", "USUBloqueado", "UsuCambioDias", "USUFechaIng", "Usups", "USUestado",
        "USUcatestado", "USUarea", "USUidcliente", "USUcorreo", "USUdesactivar", "USUfechaInicioDesactivar",
        "USUfechaFinalDesactivar")
    VALUES ("UsuCodigo", "USUidentificacion", "UsuNombre", "UsuApellidos", "UsuContrasena", "UsuContrasena2",
        "UsuCaducidad", "UsuCambioContrasena", "UsuBloqueado", "UsuCambioDias", now(), "UsuPS", "USUestado",
        "USUcatestado", "USUarea", "USUidcliente", "USUcorreo", "USUdesactivar", "USUfechaInicioDesactivar",
        "USUfechaFinalDesactivar");
END $$;

-- UsuarioBDSieweb envia sin valor @UsuCambioContrasena y @UsuBloqueado cuando no los conoce: entonces
-- quedan como estan.
CREATE FUNCTION spUpdGUWCFUsuario(
    "UsuCodigo" varchar, "UsuApellidos" varchar, "UsuCaducidad" timestamp, "UsuCambioDias" varchar, "UsuPS" varchar,
    "USUestado" varchar, "USUcatestado" varchar, "USUarea" varchar, "USUidcliente" varchar, "USUcorreo" varchar,
    "USUdesactivar" boolean, "USUfechaInicioDesactivar" timestamp, "USUfechaFinalDesactivar" timestamp,
    "UsuNombres" varchar, "UsuCambioContrasena" boolean DEFAULT NULL, "UsuBloqueado" boolean DEFAULT NULL) RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    UPDATE usuarios u SET "USUapellidos" = "UsuApellidos", "USUcaducidad" = "UsuCaducidad",
        "USUCambioContrasena" = coalesce("UsuCambioContrasena", u."USUCambioContrasena"),
        "USUBloqueado" = coalesce("UsuBloqueado", u."USUBloqueado"), "UsuCambioDias" = "UsuCambioDias",
        "Usups" = "UsuPS", "USUestado" = "USUestado", "USUcatestado" = "USUcatestado", "USUarea" = "USUarea",
        "USUidcliente" = "USUidcliente", "USUcorreo" = "USUcorreo", "USUdesactivar" = "USUdesactivar",
        "USUfechaInicioDesactivar" = "USUfechaInicioDesactivar", "USUfechaFinalDesactivar" = "USUfechaFinalDesactivar",
        "USUnombre" = "UsuNombres"
    WHERE u."USUcodigo" = "UsuCodigo";
    IF NOT FOUND THEN
        RAISE EXCEPTION 'El usuario % no existe', "UsuCodigo";
    END IF;
END $$;

-- Un @USUdesactivar nulo deja la desactivacion programada como esta.
CREATE FUNCTION spUpdGUWCFUsuarioEstado("UsuCodigo" varchar, "UsuBloqueado" boolean, "USUdesactivar" boolean) RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    UPDATE usuarios u SET "USUBloqueado" = "UsuBloqueado", "USUdesactivar" = coalesce("USUdesactivar", u."USUdesactivar")
    WHERE u."USUcodigo" = "UsuCodigo";
    IF NOT FOUND THEN
        RAISE EXCEPTION 'El usuario % no existe', "UsuCodigo";
    END IF;
END $$;

CREATE FUNCTION spUpdGUWCFUsuariosRetiro("UsuCodigo" varchar, "UsuBloqueado" boolean, "USUestado" varchar) RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    UPDATE usuarios u SET "USUBloqueado" = "UsuBloqueado", "USUestado" = coalesce("USUestado", u."USUestado")
    WHERE u."USUcodigo" = "UsuCodigo";
    IF NOT FOUND THEN
        RAISE EXCEPTION 'El usuario % no existe', "UsuCodigo";
    END IF;
END $$;

-- Cambia la contrasena solo si @Anterior es la que el usuario tiene.
CREATE FUNCTION spUpdClaveUsuario("Usuario" varchar, "Nueva" varchar, "Anterior" varchar) RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    UPDATE usuarios u SET "USUcontrasena" = "Nueva"
    WHERE u."USUcodigo" = "Usuario" AND u."USUcontrasena" = "Anterior";
    IF NOT FOUND THEN
        RAISE EXCEPTION 'combinacion de usuario y contrasena incorrectos';
    END IF;
END $$;

CREATE FUNCTION spUpdGUWCFUsuarioClaveAuto("Usuario" varchar, "Nueva" varchar) RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    UPDATE usuarios u SET "USUcontrasena" = "Nueva" WHERE u."USUcodigo" = "Usuario";
    IF NOT FOUND THEN
        RAISE EXCEPTION 'El usuario % no existe', "Usuario";
    END IF;
END $$;

--endregion

--region SIEWEB: horarios

CREATE FUNCTION spDelHorario("UsuCodigo" varchar) RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    DELETE FROM horariousuario h WHERE h."HORUSUusuario" = "UsuCodigo";
END $$;

CREATE FUNCTION spInsHorarios("HORUSUusuario" varchar, "HORUSUdia" varchar, "HORUSUhorainicial" int, "HORUSUhorafinal" int) RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    INSERT INTO horariousuario VALUES ("HORUSUusuario", "HORUSUdia", "HORUSUhorainicial", "HORUSUhorafinal");
END $$;

CREATE FUNCTION spSelHorariosXusuario("UsrUsuario" varchar) RETURNS SETOF horariousuario
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    RETURN QUERY SELECT h.* FROM horariousuario h WHERE h."HORUSUusuario" = "UsrUsuario" ORDER BY h."HORUSUdia";
END $$;

--endregion

--region SIEWEB: grupos (GrupoBDSieweb)

-- @UsrCriterio 'TODOS' lista todos los grupos; otro criterio, los que tienen @UsrValor en la columna
-- @usrColumna (GRUcodigo o GRUdescripcion).
CREATE FUNCTION spSelGrupos("UsrCriterio" varchar, "usrColumna" varchar, "UsrValor" varchar) RETURNS SETOF grupos
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    RETURN QUERY SELECT g.* FROM grupos g
    WHERE upper("UsrCriterio") = 'TODOS'
       OR (CASE lower("usrColumna") WHEN 'grucodigo' THEN g."GRUcodigo" ELSE g."GRUdescripcion" END) = "UsrValor"
    ORDER BY g."GRUdescripcion";
END $$;

CREATE FUNCTION spSeleccionarUsuariosGrupos("UsrUsuario" varchar) RETURNS TABLE ("USUGRUgrupo" varchar, "GRUdescripcion" varchar)
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    RETURN QUERY SELECT ug."USUGRUgrupo", g."GRUdescripcion"
    FROM usuariosgrupos ug JOIN grupos g ON g."GRUcodigo" = ug."USUGRUgrupo"
    WHERE ug."USUGRUusuario" = "UsrUsuario" ORDER BY ug."USUGRUgrupo";
END $$;

CREATE FUNCTION spInsUsuarioAgrupo("USUGRUusuario" varchar, "USUGRUgrupo" varchar) RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    INSERT INTO usuariosgrupos VALUES ("USUGRUusuario", "USUGRUgrupo");
END $$;

CREATE FUNCTION spDelGUWCFUsuarioGrupos("USUGRUusuario" varchar, "USUGRUgrupo" varchar) RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    DELETE FROM usuariosgrupos ug WHERE ug."USUGRUusuario" = "USUGRUusuario" AND ug."USUGRUgrupo" = "USUGRUgrupo";
END $$;

--endregion

--region SIEWEB: verificacion programada del estado (004, EstadoUsuario)

-- Bloquea a cada usuario con desactivacion programada cuya ventana contiene @FechaActual, y
-- desbloquea y limpia la programacion de cada uno cuya ventana ya termino.
CREATE FUNCTION spUpdVerificarEstadoUsuario("FechaActual" timestamp) RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    UPDATE usuarios u SET "USUBloqueado" = true
    WHERE u."USUdesactivar" AND "FechaActual" BETWEEN u."USUfechaInicioDesactivar" AND u."USUfechaFinalDesactivar";
    UPDATE usuarios u SET "USUBloqueado" = false, "USUdesactivar" = false,
        "USUfechaInicioDesactivar" = NULL, "USUfechaFinalDesactivar" = NULL
    WHERE u."USUdesactivar" AND u."USUfechaFinalDesactivar" < "FechaActual";
END $$;

--endregion
