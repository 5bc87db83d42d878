#!/usr/bin/env bash
# Starts TelteVio on the stand-in device: the server replacement on a loopback port, and the device runner pointed at it
# through TELTEVIO_BACKEND_URL. Usage: ./start.sh [port]
set -euo pipefail
cd "$(dirname "$0")"
port=${1:-5080}
dotnet build -v q TelteVio.sln >&2
dotnet stubs/Backend/bin/Debug/net10.0/TelteVio.Backend.dll --urls "http://127.0.0.1:$port" >/tmp/teltevio-backend.log 2>&1 &
server=$!
trap 'kill $server' EXIT
sleep 2
# The app gets the server by name: WebSocket4Net (the app's socket library) loses a connect to an IP address that
# completes at once, as loopback ones sometimes do, and never sends its handshake, so the app's socket stayed shut.
TELTEVIO_BACKEND_URL="http://localhost:$port" dotnet stubs/Runner/bin/Debug/net10.0/TelteVio.Runner.dll
