# Sourced by the start scripts: starts the stand-in server (stubs/server) on the settings' address
# unless one already answers there, and stops it when the start script exits.
server=$(sed -n 's/.*"server" *: *"\([^"]*\)".*/\1/p' stubs/settings/settings.json)
if ! curl -s -o /dev/null "$server/"; then
    setsid dotnet run --no-build --project stubs/server >/dev/null 2>&1 &
    server_pid=$!
    trap 'kill -- -$server_pid 2>/dev/null || true' EXIT
    for _ in $(seq 100); do
        curl -s -o /dev/null "$server/" && break
        kill -0 "$server_pid" 2>/dev/null || { echo "the stand-in server did not start" >&2; exit 1; }
        sleep 0.2
    done
fi
