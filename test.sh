#!/usr/bin/env bash
# Builds the solution and runs every test under Mono: starts Xvfb when DISPLAY is unset and a
# throwaway PostgreSQL cluster (as user postgres) holding the data server's schema, whose
# connection string reaches the tests as SENSORS_DB; stops both at the end.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
export PATH="$PATH:$(ls -d /usr/lib/postgresql/*/bin 2>/dev/null | tail -1)"

free_port() { python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])'; }
as_postgres() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }

PGDIR=$(mktemp -d)
XVFB_PID=
cleanup() {
    as_postgres pg_ctl -D "$PGDIR/data" -m immediate stop >/dev/null 2>&1 || true
    [ -n "$XVFB_PID" ] && kill "$XVFB_PID" 2>/dev/null || true
    rm -rf "$PGDIR"
}
trap cleanup EXIT

if [ -z "${DISPLAY:-}" ]; then
    n=90
    while [ -e "/tmp/.X$n-lock" ]; do n=$((n + 1)); done
    Xvfb ":$n" -screen 0 1280x1024x24 >/dev/null 2>&1 &
    XVFB_PID=$!
    export DISPLAY=":$n"
    sleep 1
fi

[ "$(id -u)" = 0 ] && chown postgres "$PGDIR"
PGPORT=$(free_port)
as_postgres initdb -D "$PGDIR/data" -A trust -U postgres >/dev/null
as_postgres pg_ctl -D "$PGDIR/data" -l "$PGDIR/log" -w \
    -o "-p $PGPORT -k $PGDIR -c listen_addresses=127.0.0.1" start >/dev/null
createdb -h 127.0.0.1 -p "$PGPORT" -U postgres sensors
psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -p "$PGPORT" -U postgres -d sensors -f stubs/DataServer/schema.sql
export SENSORS_DB="Host=127.0.0.1;Port=$PGPORT;Username=postgres;Database=sensors"

dotnet test Plugins.sln "$@"
