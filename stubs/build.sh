#!/usr/bin/env bash
# Builds the stand-ins of stubs/: the pty shim, the kernel32 INI library and the simulated bus.
set -euo pipefail
cd "$(dirname "$0")"
gcc -shared -fPIC -O2 -o libptyshim.so ptyshim.c -ldl
gcc -shared -fPIC -O2 -o libkernel32.so kernel32.c
dotnet build -v q -nologo AisgBus/AisgBus.csproj
