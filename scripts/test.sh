#!/usr/bin/env bash
# Baut Programm und Tests und führt die Tests unter Mono und Xvfb gegen die Firebird-Datenbank
# TELIS aus (vorher: bash scripts/firebird.sh). Letzte Zeile: "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")/.."
dotnet build -nologo -v q tests/TEL_Konverter.Tests/TEL_Konverter.Tests.csproj || { echo "0 passed, 1 failed"; exit 1; }
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
# Deutsches Gebietsschema mit Windows-1252 als Encoding.Default, wie das Programm es auf Windows hat.
locale -a 2>/dev/null | grep -qx de_DE || localedef -i de_DE -f ISO-8859-1 de_DE
export MONO_IOMAP=all LANG=de_DE
log=$(mktemp)
xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" tests/TEL_Konverter.Tests/bin/Debug/net48/TEL_Konverter.Tests.dll -parallel none -noappdomain "$@" | tee "$log"
rc=${PIPESTATUS[0]}
total=$(grep -oE 'Total: [0-9]+' "$log" | tail -1 | grep -oE '[0-9]+')
failed=$(grep -oE 'Failed: [0-9]+' "$log" | tail -1 | grep -oE '[0-9]+')
errors=$(grep -oE 'Errors: [0-9]+' "$log" | tail -1 | grep -oE '[0-9]+')
skipped=$(grep -oE 'Skipped: [0-9]+' "$log" | tail -1 | grep -oE '[0-9]+')
failed=$(( ${failed:-0} + ${errors:-0} ))
[ -z "$total" ] && { echo "0 passed, 1 failed"; exit 1; }
echo "$(( total - failed - ${skipped:-0} )) passed, $failed failed"
[ "$rc" -eq 0 ] && [ "$failed" -eq 0 ]
