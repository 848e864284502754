#!/usr/bin/env bash
# Starts the app on the phone stand-in, against the stand-in web service: adds the hosts entry
# when missing, starts the service, then the phone on this terminal (commands on standard input,
# "help" lists them); the service stops when the phone quits. The first argument is the phone's
# data folder (default: ./dati).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build stubs/Phone/Phone.csproj -v q -nologo >/dev/null
source stubs/Server/start.sh
trap 'kill "$SERVER_PID" 2>/dev/null || true' EXIT
dotnet stubs/Phone/bin/Debug/net10.0/NordeRa.Phone.dll "${1:-dati}"
