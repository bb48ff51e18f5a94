#!/usr/bin/env bash
# Startet TEL_Konverter unter Mono: Firebird und die Datenbank TELIS (scripts/firebird.sh), die
# Ordner \ELFE\, \LOG\ und \DETAIL\ (unter Mono mit MONO_IOMAP=all /ELFE, /LOG, /DETAIL), ein
# Xvfb-Bildschirm, wo kein DISPLAY gesetzt ist.   bash scripts/start.sh [Setup] [MODUL]
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/firebird.sh
mkdir -p /ELFE /LOG /DETAIL
[ -f bin/Debug/net48/TEL_Konverter.exe ] || dotnet build -nologo -v q TEL_Konverter.csproj
# Deutsches Gebietsschema mit Windows-1252 als Encoding.Default, wie das Programm es auf Windows hat.
locale -a 2>/dev/null | grep -qx de_DE || localedef -i de_DE -f ISO-8859-1 de_DE
export MONO_IOMAP=all LANG=de_DE
if [ -z "${DISPLAY:-}" ]; then
  exec xvfb-run -a -s "-screen 0 1280x1024x24" mono bin/Debug/net48/TEL_Konverter.exe "$@"
fi
exec mono bin/Debug/net48/TEL_Konverter.exe "$@"
