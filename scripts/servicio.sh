#!/usr/bin/env bash
# El servicio 004 (VerificarEstadoUsuario) bajo mono-service, con los reemplazos que necesita.
#   scripts/servicio.sh iniciar    arranca PostgreSQL, el reemplazo de SQL Server y el servicio; sus
#                                  entradas quedan en el registro local /tmp/security-servicio/eventos
#   scripts/servicio.sh detener    lo detiene (SIGTERM: "Servicio Detenido") y detiene los reemplazos
#   scripts/servicio.sh instalar   corre su ProjectInstaller con el installutil de Mono
set -euo pipefail
raiz=$(cd "$(dirname "$0")/.." && pwd)
carpeta=/tmp/security-servicio
binarios="$raiz/WSVerificarEstadoUsuario/bin/Debug/net48"

case "${1:-}" in
    iniciar)
        bash "$raiz/scripts/servicios.sh" iniciar
        dotnet build "$raiz/WSVerificarEstadoUsuario" -v q -nologo >/dev/null
        mkdir -p "$carpeta/eventos"
        MONO_EVENTLOG_TYPE="local:$carpeta/eventos" mono-service -l:"$carpeta/servicio.lock" -d:"$binarios" \
            -n:VerificarEstadoUsuario WSVerificarEstadoUsuario.exe
        for _ in $(seq 50); do [ -s "$carpeta/servicio.lock" ] && break; sleep 0.1; done
        echo "Servicio iniciado (pid $(cat "$carpeta/servicio.lock" 2>/dev/null)); registro: $carpeta/eventos/Gestion de Usuarios"
        ;;
    detener)
        if [ -f "$carpeta/servicio.lock" ]; then
            pid=$(cat "$carpeta/servicio.lock")
            kill -TERM "$pid" 2>/dev/null || true
            for _ in $(seq 50); do [ -d "/proc/$pid" ] || break; sleep 0.1; done
        fi
        bash "$raiz/scripts/servicios.sh" detener
        ;;
    instalar)
        command -v mono >/dev/null || bash "$raiz/scripts/servicios.sh" instalar
        dotnet build "$raiz/WSVerificarEstadoUsuario" -v q -nologo >/dev/null
        cd "$binarios" && mono /usr/lib/mono/4.5/installutil.exe WSVerificarEstadoUsuario.exe
        ;;
    *) echo "uso: $0 iniciar|detener|instalar" >&2; exit 2 ;;
esac
