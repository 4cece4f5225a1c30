#!/usr/bin/env bash
# Sets up what ValtaTor needs (Mono, Xvfb, PostgreSQL 15 with its databases), builds it, then
# runs the tests (bash run.sh test) or starts the program on the current display (bash run.sh start).
set -euo pipefail
cd "$(dirname "$0")"
need=""
command -v mono >/dev/null || need="$need mono-complete"
command -v xvfb-run >/dev/null || need="$need xvfb xauth"
command -v pg_ctlcluster >/dev/null || need="$need postgresql-15"
if [ -n "$need" ]; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
fi
pg_ctlcluster 15 main start >/dev/null 2>&1 || pg_ctlcluster 15 main status >/dev/null
db() { su postgres -c "psql -qtAc \"$1\""; }
[ "$(db "SELECT 1 FROM pg_roles WHERE rolname = 'valtator'")" = 1 ] || db "CREATE ROLE valtator LOGIN PASSWORD 'valtator'"
for name in valtator valtator_test; do
    [ "$(db "SELECT 1 FROM pg_database WHERE datname = '$name'")" = 1 ] || db "CREATE DATABASE $name OWNER valtator"
    PGPASSWORD=valtator PGOPTIONS='-c client_min_messages=warning' psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U valtator -f db/schema.sql "$name"
done
case "${1:-}" in
    test)
        dotnet build -nologo -v q tests/Tests.csproj
        runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
        timeout 1800 xvfb-run -a mono "$runner" tests/bin/Debug/net48/Tests.dll -parallel none;;
    start)
        dotnet build -nologo -v q src/ValtaTor.csproj
        mono src/bin/Debug/net48/ValtaTor.exe;;
    *)
        echo "usage: bash run.sh test|start" >&2; exit 2;;
esac
