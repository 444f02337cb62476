#!/usr/bin/env bash
# Builds SelvaTro and its tests, starts the CouchDB stand-in, runs the tests under Mono and stops the
# stand-in again. Prints the runner's summary as "N passed, N failed"; exits non-zero on a failure.
set -uo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
dotnet build -c Release "$root/tests/SelvaTro.Tests/SelvaTro.Tests.csproj" -v q -nologo || exit 1
"$root/stubs/couchdb/start.sh" 1 2 || exit 1
runner=$(ls -d "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
out=$(mktemp)
cd "$root/tests/SelvaTro.Tests/bin/Release/net48"
xvfb-run -a mono "$runner" SelvaTro.Tests.dll -noshadow "$@" 2>&1 | tee "$out"
rc=${PIPESTATUS[0]}
"$root/stubs/couchdb/stop.sh"
summary=$(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' "$out" | tail -1)
rm -f "$out"
if [ -z "$summary" ]; then echo "0 passed, 1 failed"; exit 1; fi
read -r total errors failed skipped <<<"$(echo "$summary" | grep -o '[0-9]\+' | tr '\n' ' ')"
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"
exit "$rc"
