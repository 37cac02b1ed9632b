# Sourced by the start scripts (run from the repo root).
# stale OUTPUT DIR...: true when OUTPUT is missing or older than a code, project or data file there.
stale() { [ ! -f "$1" ] || [ -n "$(find "${@:2}" \( -name bin -o -name obj \) -prune -o -type f \( -name '*.cs' -o -name '*.csproj' -o -name '*.xaml' -o -name '*.props' -o -name '*.json' -o -name '*.xml' \) -newer "$1" -print -quit)" ]; }
# ensure_server: starts the stand-in server (stubs/server) on the settings' address unless one
# already answers there, and stops it when the start script exits.
ensure_server() {
    local dll=stubs/server/bin/Debug/net10.0/ixnefen.StubServer.dll
    if stale "$dll" stubs/server Directory.Build.props; then dotnet build -v q stubs/server >&2; fi
    server=$(sed -n 's/.*"server" *: *"\([^"]*\)".*/\1/p' stubs/settings/settings.json)
    if ! curl -s -o /dev/null "$server/"; then
        setsid dotnet "$dll" >/dev/null 2>&1 &
        server_pid=$!
        trap 'kill -- -$server_pid 2>/dev/null || true' EXIT
        for _ in $(seq 100); do
            curl -s -o /dev/null "$server/" && return 0
            kill -0 "$server_pid" 2>/dev/null || { echo "the stand-in server did not start" >&2; exit 1; }
            sleep 0.2
        done
    fi
}
