#!/usr/bin/env bash
# Startet TEL_Konverter unter Mono: Firebird und die Datenbank TELIS (scripts/firebird.sh), die
# Ordner \ELFE\, \LOG\ und \DETAIL\ (unter Mono mit MONO_IOMAP=all /ELFE, /LOG, /DETAIL), ein
# Xvfb-Bildschirm, wo kein DISPLAY gesetzt ist.   bash scripts/start.sh [Setup] [MODUL]
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/firebird.sh
mkdir -p /ELFE /LOG /DETAIL
[ -f bin/Debug/net48/TEL_Konverter.exe ] || dotnet build -nologo -v q TEL_Konverter.csproj
export MONO_IOMAP=all LANG=de_DE.UTF-8
if [ -z "${DISPLAY:-}" ]; then
  exec xvfb-run -a -s "-screen 0 1280x1024x24" mono bin/Debug/net48/TEL_Konverter.exe "$@"
fi
exec mono bin/Debug/net48/TEL_Konverter.exe "$@"
