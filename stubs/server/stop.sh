#!/bin/bash
# Stops what start.sh started (the stand-in server and its MariaDB); the database files stay in .data/.
cd "$(dirname "$0")"
for p in server mariadb; do
  pid=$(cat ".data/$p.pid" 2>/dev/null) && kill "$pid" 2>/dev/null && while kill -0 "$pid" 2>/dev/null; do sleep 0.2; done
done
exit 0
