#!/usr/bin/env bash
# Installiert Firebird 3 (Debian firebird3.0-server), wo er fehlt, startet ihn, wo kein
# Dienstverwalter läuft, und legt die Datenbank TELIS (Alias in databases.conf) mit dem
# Benutzer TELIS aus src/DB/TELIS_Schema.sql an.
#   bash scripts/firebird.sh        legt die Datenbank nur an, wenn sie fehlt
#   bash scripts/firebird.sh --neu  legt sie neu an (alle Daten gehen verloren)
set -euo pipefail
cd "$(dirname "$0")/.."
DB_PASSWORT=${TELIS_DB_PASSWORT:-telis}
DATEI=/var/lib/firebird/3.0/data/TELIS.fdb

if ! command -v isql-fb >/dev/null; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq firebird3.0-server >/dev/null
fi
if ! (exec 3<>/dev/tcp/127.0.0.1/3050) 2>/dev/null; then
  service firebird3.0 start >/dev/null 2>&1 || /usr/sbin/fbguard -daemon -forever
  for i in $(seq 1 30); do (exec 3<>/dev/tcp/127.0.0.1/3050) 2>/dev/null && break; sleep 1; done
fi
. /etc/firebird/3.0/SYSDBA.password
export ISC_USER ISC_PASSWORD
grep -q '^TELIS *=' /etc/firebird/3.0/databases.conf || echo "TELIS = $DATEI" >> /etc/firebird/3.0/databases.conf

if [ "${1:-}" = "--neu" ] && [ -f "$DATEI" ]; then
  echo "DROP DATABASE;" | isql-fb -q 127.0.0.1:TELIS
fi
if [ ! -f "$DATEI" ]; then
  isql-fb -q <<SQL
CREATE DATABASE '127.0.0.1:TELIS' DEFAULT CHARACTER SET WIN1252;
CREATE OR ALTER USER TELIS PASSWORD '$DB_PASSWORT';
GRANT CREATE TABLE TO USER TELIS;
GRANT CREATE SEQUENCE TO USER TELIS;
GRANT CREATE VIEW TO USER TELIS;
GRANT CREATE PROCEDURE TO USER TELIS;
COMMIT;
SQL
  isql-fb -q -ch WIN1252 -user TELIS -password "$DB_PASSWORT" -i src/DB/TELIS_Schema.sql 127.0.0.1:TELIS
  echo "Datenbank TELIS angelegt."
fi
