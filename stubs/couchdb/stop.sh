#!/usr/bin/env bash
# stop.sh: stops the stand-in for CouchDB (pouchdb-server) that start.sh started, by the pid in couchdb.pid.
cd "$(dirname "$0")" || exit 1
[ -f couchdb.pid ] || exit 0
pid=$(cat couchdb.pid)
rm -f couchdb.pid
if grep -q pouchdb-server "/proc/$pid/cmdline" 2>/dev/null; then
  kill "$pid"
  for _ in $(seq 50); do kill -0 "$pid" 2>/dev/null || exit 0; sleep 0.1; done
  kill -9 "$pid" 2>/dev/null
fi
exit 0
