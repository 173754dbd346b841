#!/usr/bin/env bash
# Instala (si faltan) y arranca o detiene los servicios que reemplazan a los del entorno real:
#   slapd en 127.0.0.1:389 en lugar del directorio activo (stubs/ldap);
#   PostgreSQL en 127.0.0.1:5432 con db/schema.sql, y stubs/SqlServer en 127.0.0.1:1433 en lugar de
#   SQL Server (rol y base "security", clave "Security.2026", los de DBConnectionString).
# Uso: scripts/servicios.sh iniciar | detener
set -euo pipefail
raiz=$(cd "$(dirname "$0")/.." && pwd)
datos=${SECURITY_DATOS:-/tmp/security-servicios}

instalar() {
    local faltan=()
    command -v mono >/dev/null || faltan+=(mono-complete)
    [ -x /usr/sbin/slapd ] || faltan+=(slapd)
    command -v ldapadd >/dev/null || faltan+=(ldap-utils)
    ls /usr/lib/postgresql/*/bin/postgres >/dev/null 2>&1 || faltan+=(postgresql)
    if [ ${#faltan[@]} -gt 0 ]; then
        apt-get update -qq
        DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${faltan[@]}" >/dev/null
    fi
}

iniciar() {
    instalar
    detener
    mkdir -p "$datos/ldap"
    # El slapd de Debian puede haber quedado corriendo tras instalarse: libera el puerto 389.
    service slapd stop >/dev/null 2>&1 || true
    sed "s#@DATOS@#$datos/ldap#; s#@RAIZ@#$raiz#" "$raiz/stubs/ldap/slapd.conf" > "$datos/slapd.conf"
    /usr/sbin/slapd -h "ldap://127.0.0.1:389/" -f "$datos/slapd.conf"
    for _ in $(seq 50); do
        ldapsearch -x -H ldap://127.0.0.1:389 -b "" -s base >/dev/null 2>&1 && break
        sleep 0.2
    done
    ldapadd -x -H ldap://127.0.0.1:389 -D "CN=admin,DC=localhost" -w Admin.2026 -f "$raiz/stubs/ldap/base.ldif" >/dev/null

    local version
    version=$(ls /usr/lib/postgresql | sort -n | tail -1)
    pg_lsclusters -h | grep -q "^$version main" || pg_createcluster "$version" main >/dev/null
    pg_ctlcluster "$version" main start 2>/dev/null || true
    for _ in $(seq 50); do pg_isready -q -h 127.0.0.1 && break; sleep 0.2; done
    PGOPTIONS="-c client_min_messages=warning" su postgres -c "psql -q -v ON_ERROR_STOP=1" >/dev/null <<'SQL'
DROP DATABASE IF EXISTS security;
DROP ROLE IF EXISTS security;
CREATE ROLE security LOGIN PASSWORD 'Security.2026';
CREATE DATABASE security OWNER security ENCODING 'UTF8' TEMPLATE template0;
SQL
    PGPASSWORD=Security.2026 psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U security -d security -f "$raiz/db/schema.sql" >/dev/null

    dotnet build "$raiz/stubs/SqlServer" -v q -nologo >/dev/null
    dotnet "$raiz/stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll" > "$datos/sqlserver.log" 2>&1 &
    echo $! > "$datos/sqlserver.pid"
    for _ in $(seq 100); do (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null && break; sleep 0.2; done
}

detener() {
    [ -f "$datos/sqlserver.pid" ] && kill "$(cat "$datos/sqlserver.pid")" 2>/dev/null || true
    local version
    for version in $(ls /usr/lib/postgresql 2>/dev/null); do pg_ctlcluster "$version" main stop >/dev/null 2>&1 || true; done
    [ -f "$datos/ldap/slapd.pid" ] && kill "$(cat "$datos/ldap/slapd.pid")" 2>/dev/null || true
    for _ in $(seq 50); do [ -f "$datos/ldap/slapd.pid" ] || break; sleep 0.1; done
    rm -rf "$datos"
}

case "${1:-}" in iniciar|detener|instalar) "$1" ;; *) echo "uso: $0 iniciar|detener|instalar" >&2; exit 2 ;; esac
