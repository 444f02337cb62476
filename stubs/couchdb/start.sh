#!/usr/bin/env bash
# start.sh: starts a stand-in for CouchDB (npm pouchdb-server 4.2.0, in memory, with preload.js) on 127.0.0.1:5984,
# then runs setup.sh (the databases and design documents the plot server and press software own).
# Usage: stubs/couchdb/start.sh [MODES...]   (passed to setup.sh; default mode 2). If 5984 already answers, only setup runs.
set -euo pipefail
cd "$(dirname "$0")"
up() { node -e "require('http').get('http://127.0.0.1:5984/', r => process.exit(r.statusCode === 200 ? 0 : 1)).on('error', () => process.exit(1))"; }

if ! up; then
  [ -d node_modules/pouchdb-server ] || npm install --omit=optional --no-audit --no-fund >&2
  cp config.json config.run.json  # pouchdb-server rewrites its config file: give it a copy
  node -r ./preload.js node_modules/pouchdb-server/bin/pouchdb-server -p 5984 -o 127.0.0.1 -c config.run.json --in-memory \
    </dev/null >couchdb.log 2>&1 &
  echo $! > couchdb.pid
  for _ in $(seq 60); do  # at most 30 s
    up && break
    kill -0 "$(cat couchdb.pid)" 2>/dev/null || break
    sleep 0.5
  done
  up || { echo "CouchDB stand-in did not come up on 127.0.0.1:5984; see $PWD/couchdb.log" >&2; exit 1; }
fi
exec ./setup.sh "$@"
