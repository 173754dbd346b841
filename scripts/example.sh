#!/usr/bin/env bash
# Compila y ejecuta un ejemplo de examples/: scripts/example.sh Encriptacion | Librerias | GestionUsuarios
# (GestionUsuarios necesita antes scripts/servicios.sh iniciar; su registro de sucesos queda en
# /tmp/security-eventos).
set -euo pipefail
cd "$(dirname "$0")/.."
command -v mono >/dev/null || { apt-get update -qq; DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete >/dev/null; }
dotnet build "examples/$1" -v q -nologo >/dev/null
MONO_EVENTLOG_TYPE="local:/tmp/security-eventos" mono "examples/$1/bin/Debug/net48/$1.exe"
