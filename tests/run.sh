#!/usr/bin/env bash
# Installs what is missing, builds, and runs the tests under Mono in a virtual display.
set -eu
cd "$(dirname "$0")/.."
if ! dpkg -s mono-devel libgdiplus xvfb fonts-dejavu-core > /dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-devel libgdiplus xvfb fonts-dejavu-core
fi
dotnet build tests -c Release
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
MONO_IOMAP=all xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/bin/Release/net48/PhotoFrameSampleAppli.Tests.dll
