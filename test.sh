#!/usr/bin/env bash
# Builds the solution and runs the tests under Mono; installs Mono first when it is missing.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete >/dev/null
fi
export MONO_IOMAP=all
dotnet build NorbeVex.sln -nologo -v q
dotnet test tests/NorbeVex.Tests/NorbeVex.Tests.csproj --no-build -nologo -v q
