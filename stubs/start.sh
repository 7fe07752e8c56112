#!/usr/bin/env bash
# Starts the program against the simulated AISG bus: builds both, makes a socat pty pair, starts
# the bus on one end and the program on the other (port /tmp/aisg-app, then press Scan).
set -euo pipefail
cd "$(dirname "$0")/.."
bash stubs/build.sh
dotnet build -v q -nologo SolleNix/SolleNix.csproj
socat pty,raw,echo=0,link=/tmp/aisg-app pty,raw,echo=0,link=/tmp/aisg-dev &
trap 'kill $(jobs -p) 2>/dev/null' EXIT
sleep 1
mono stubs/AisgBus/bin/Debug/net48/AisgBus.exe --port /tmp/aisg-dev "$@" &
sleep 2
export MONO_IOMAP=all
LD_PRELOAD="$PWD/stubs/libptyshim.so" LD_LIBRARY_PATH="$PWD/stubs" mono SolleNix/bin/Debug/net48/SolleNix.exe /tmp/aisg-app
