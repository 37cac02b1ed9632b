#!/usr/bin/env bash
# Starts the Forms app on its stand-in platform head (stubs/FormsHost) after the stand-in server
# (stubs/server). Usage: ./run-forms.sh LAT LON [ListPage|MainViewXaml]; then type screen,
# menu N or move LAT LON, one a line.
set -euo pipefail
cd "$(dirname "$0")"
if [ $# -lt 2 ]; then echo "usage: $0 LAT LON [ListPage|MainViewXaml]" >&2; exit 2; fi
. stubs/server/ensure-running.sh
host=stubs/FormsHost/bin/Debug/net10.0/FormsHost.dll
if stale "$host" stubs/FormsHost ixnefen stubs/Xamarin.Forms.Maps stubs/settings Directory.Build.props; then
    dotnet build -v q stubs/FormsHost >&2
fi
ensure_server
dotnet "$host" "$@"
