#!/usr/bin/env bash
# setup.sh: a stand-in for the databases and design documents that the plot server and press software own,
# created on the CouchDB stand-in at 127.0.0.1:5984. Idempotent. Usage: setup.sh [MODES...]  (1 and/or 2; default 2)
exec node "$(dirname "$0")/setup.js" "$@"
