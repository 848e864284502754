#!/usr/bin/env bash
# Restores, builds everything in the solution, starts the stand-in web service and runs every
# test; it fails when any does.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build NordeRa.sln -nologo
source stubs/Server/start.sh
trap 'kill "$SERVER_PID" 2>/dev/null || true' EXIT
dotnet test NordeRa.sln --no-build
