#!/usr/bin/env bash
# Instala (si faltan) y arranca o detiene los servicios que reemplazan a los del entorno real:
#   slapd en 127.0.0.1:389 en lugar del directorio activo (stubs/ldap).
# Uso: scripts/servicios.sh iniciar | detener
set -euo pipefail
raiz=$(cd "$(dirname "$0")/.." && pwd)
datos=${SECURITY_DATOS:-/tmp/security-servicios}

instalar() {
    local faltan=()
    command -v mono >/dev/null || faltan+=(mono-complete)
    [ -x /usr/sbin/slapd ] || faltan+=(slapd)
    command -v ldapadd >/dev/null || faltan+=(ldap-utils)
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
    pkill -x slapd 2>/dev/null || true
    sed "s#@DATOS@#$datos/ldap#; s#@RAIZ@#$raiz#" "$raiz/stubs/ldap/slapd.conf" > "$datos/slapd.conf"
    /usr/sbin/slapd -h "ldap://127.0.0.1:389/" -f "$datos/slapd.conf"
    for _ in $(seq 50); do
        ldapsearch -x -H ldap://127.0.0.1:389 -b "" -s base >/dev/null 2>&1 && break
        sleep 0.2
    done
    ldapadd -x -H ldap://127.0.0.1:389 -D "CN=admin,DC=localhost" -w Admin.2026 -f "$raiz/stubs/ldap/base.ldif" >/dev/null
}

detener() {
    [ -f "$datos/ldap/slapd.pid" ] && kill "$(cat "$datos/ldap/slapd.pid")" 2>/dev/null || true
    for _ in $(seq 50); do [ -f "$datos/ldap/slapd.pid" ] || break; sleep 0.1; done
    rm -rf "$datos"
}

case "${1:-}" in iniciar|detener) "$1" ;; *) echo "uso: $0 iniciar|detener" >&2; exit 2 ;; esac
