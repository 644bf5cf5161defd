#!/bin/bash
# Starts the stand-in backend server (stubs/server) and leaves it running:
# MariaDB with its files in .data/ (unix socket .data/db.sock and 127.0.0.1:$DB_PORT, default 5306;
# user telrebex, password telrebex, database telrebex, global sql_mode ORACLE,NO_BACKSLASH_ESCAPES,
# lower_case_table_names=1 for the upper-case table names), schema.sql loaded anew
# (all rows are dropped), and the server built and started on 127.0.0.1:<port> (first argument, default 5080).
# Running it again restarts the server and reloads the schema; a MariaDB already up is kept. stop.sh stops both.
set -e
cd "$(dirname "$0")"
PORT=${1:-5080}
DB_PORT=${DB_PORT:-5306}
DATA=$PWD/.data
SOCK=$DATA/db.sock
ME=$(id -un)
DB="mariadb --no-defaults -S $SOCK -u $ME"
mkdir -p "$DATA"

pid=$(cat "$DATA/server.pid" 2>/dev/null) || true
if [ -n "$pid" ] && grep -q Server.dll "/proc/$pid/cmdline" 2>/dev/null && kill "$pid"; then
  while kill -0 "$pid" 2>/dev/null; do sleep 0.2; done
fi

if ! $DB -e 'select 1' >/dev/null 2>&1; then
  if [ ! -d "$DATA/db/mysql" ]; then
    mariadb-install-db --no-defaults --datadir="$DATA/db" --user="$ME" --auth-root-authentication-method=socket \
      --skip-test-db --lower-case-table-names=1 >"$DATA/install.log" 2>&1
  fi
  setsid mariadbd --no-defaults --datadir="$DATA/db" --socket="$SOCK" --port="$DB_PORT" --bind-address=127.0.0.1 \
    --user="$ME" --pid-file="$DATA/mariadb.pid" --log-error="$DATA/mariadb.err" --lower-case-table-names=1 \
    --sql-mode=ORACLE,NO_BACKSLASH_ESCAPES --character-set-server=utf8mb4 --collation-server=utf8mb4_general_ci \
    </dev/null >/dev/null 2>&1 &
  for i in $(seq 120); do $DB -e 'select 1' >/dev/null 2>&1 && break; sleep 0.5; done
fi

$DB -e "SET GLOBAL sql_mode = 'ORACLE,NO_BACKSLASH_ESCAPES';
  DROP DATABASE IF EXISTS telrebex; CREATE DATABASE telrebex CHARACTER SET utf8mb4;
  CREATE USER IF NOT EXISTS telrebex@localhost IDENTIFIED BY 'telrebex';
  CREATE USER IF NOT EXISTS telrebex@'127.0.0.1' IDENTIFIED BY 'telrebex';
  GRANT ALL ON telrebex.* TO telrebex@localhost; GRANT ALL ON telrebex.* TO telrebex@'127.0.0.1';"
$DB telrebex <schema.sql

dotnet build -c Release -nologo >"$DATA/build.log" 2>&1 || { cat "$DATA/build.log"; exit 1; }
setsid dotnet bin/Release/net10.0/Server.dll "$PORT" \
  "Server=$SOCK;Protocol=Unix;User ID=telrebex;Password=telrebex;Database=telrebex" </dev/null >"$DATA/server.log" 2>&1 &
echo $! >"$DATA/server.pid"

for i in $(seq 120); do
  if curl -s -X POST "http://127.0.0.1:$PORT/query" -d '{"sql":"select 1 from dual","params":[]}' | grep -q '"success"'; then
    echo "stand-in server up on http://127.0.0.1:$PORT (MariaDB: socket $SOCK, 127.0.0.1:$DB_PORT, user/password/database telrebex)"
    exit 0
  fi
  sleep 0.5
done
cat "$DATA/server.log"
exit 1
