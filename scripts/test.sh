#!/usr/bin/env bash
# Installs what a new machine lacks, builds the library and its tests, and runs every test
# under Xvfb with Mono.
set -euo pipefail
cd "$(dirname "$0")/.."
need=()
command -v mono >/dev/null || need+=(mono-complete)
command -v xvfb-run >/dev/null || need+=(xvfb)
[ -e /usr/lib/libgdiplus.so ] || [ -e /usr/lib/libgdiplus.so.0 ] || ls /usr/lib/*/libgdiplus.so* >/dev/null 2>&1 || need+=(libgdiplus)
# text is measured and drawn with the system's fonts
[ -n "$(fc-list 2>/dev/null)" ] || need+=(fontconfig fonts-dejavu-core)
if [ ${#need[@]} -gt 0 ]; then
  SUDO=""; [ "$(id -u)" -eq 0 ] || SUDO=sudo
  $SUDO apt-get update
  DEBIAN_FRONTEND=noninteractive $SUDO apt-get install -y "${need[@]}"
fi
dotnet build tests/Northwoods.Go.Tests.csproj -c Release
pkgs=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$pkgs/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
export MONO_IOMAP=all
xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" tests/bin/Release/net48/Northwoods.Go.Tests.dll -parallel none
