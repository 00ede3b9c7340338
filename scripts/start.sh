#!/usr/bin/env bash
# Builds and starts the example program; with no display, it runs under xvfb-run.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build examples/Example/Example.csproj -c Release
cd examples/Example/bin/Release/net48
export MONO_IOMAP=all
if [ -n "${DISPLAY:-}" ]; then exec mono Example.exe; fi
exec xvfb-run -a -s "-screen 0 1280x1024x24" mono Example.exe
