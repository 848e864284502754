#!/usr/bin/env bash
# Restores, builds everything in the solution and runs every test.
set -euo pipefail
cd "$(dirname "$0")"
dotnet test NordeRa.sln
