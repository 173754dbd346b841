#!/usr/bin/env bash
# Instala lo que falte en una maquina nueva, compila la solucion y corre todas las pruebas.
# Termina con la linea "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")/.."

# Instala lo que falte y arranca los reemplazos de los servidores; se detienen al terminar.
bash scripts/servicios.sh iniciar
trap 'bash scripts/servicios.sh detener' EXIT

dotnet build Security.sln -v q -nologo
paquetes=$(dotnet nuget locals global-packages --list | sed 's/^[^:]*: *//')
resultado=$(mktemp -d)
# The tests run in the runner's own application domain (Mono's LDAP client aborts its threads badly
# in a domain of their own), so a copy of the runner takes the configuration of 002's host together
# with the service's settings (004).
cp "$paquetes"/xunit.runner.console/2.9.3/tools/net48/* "$resultado/"
python3 - "$resultado/xunit.console.exe.config" <<'PY'
import sys, xml.etree.ElementTree as ET
configuracion = ET.parse("Zendanex.GUWCF.Seguridad.GU.BusinessL/App.config")
servicio = ET.parse("WSVerificarEstadoUsuario/App.config").getroot()
configuracion.getroot().insert(0, servicio.find("configSections"))
configuracion.getroot().append(servicio.find("applicationSettings"))
configuracion.write(sys.argv[1], encoding="utf-8", xml_declaration=True)
PY
export MONO_EVENTLOG_TYPE="local:$resultado/eventos"
set +e
mono "$resultado/xunit.console.exe" tests/bin/Debug/net48/Security.Tests.dll -noshadow -noappdomain -parallel none -xml "$resultado/resultado.xml"
set -e
python3 - "$resultado/resultado.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find("assembly")
total, fallas = int(a.get("total")), int(a.get("failed")) + int(a.get("errors"))
print("%d passed, %d failed" % (int(a.get("passed")), fallas))
sys.exit(1 if fallas or total == 0 else 0)
PY
