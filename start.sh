#!/usr/bin/env bash
# Starts the CouchDB stand-in (stubs/couchdb; arguments go to its setup, e.g. "1" for prepress mode 1)
# and SelvaTro, under xvfb-run when there is no display.
set -e
root=$(cd "$(dirname "$0")" && pwd)
"$root/stubs/couchdb/start.sh" "$@"
dotnet build -c Release "$root/src/SelvaTro.csproj" -v q -nologo
cd "$root/src/bin/Release/net48"
if [ -n "${DISPLAY:-}" ]; then
  exec mono SelvaTro.exe
fi
exec xvfb-run -a -s "-screen 0 1280x800x24" mono SelvaTro.exe
