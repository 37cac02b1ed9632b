#!/usr/bin/env bash
# Starts the Android app on the stand-in Android (stubs/Android, run by stubs/DroidRunner) after
# the stand-in server (stubs/server). Usage: ./run-android.sh [--grant] [--location LAT LON]
# [--data DIR]; then type one input line at a time (screen, tap ID|TEXT|tag:TAG, item ID N,
# dialog TEXT, back, location LAT LON, camera LAT LON ZOOM, marker N, push opened TYPE key=value...,
# push received TYPE TITLE BODY key=value..., quit).
set -euo pipefail
cd "$(dirname "$0")"
. stubs/server/ensure-running.sh
runner=stubs/DroidRunner/bin/Debug/net10.0/DroidRunner.dll
if stale "$runner" stubs/DroidRunner stubs/Android ixnefen.Droid ixnefen stubs/Xamarin.Forms.Maps stubs/settings Directory.Build.props; then
    dotnet build -v q stubs/DroidRunner >&2
fi
ensure_server
dotnet "$runner" "$@"
