#!/usr/bin/env bash
# Builds the solution and runs the tests under Mono; installs Mono first when it is missing.
# Each test class runs in a process of its own: under Mono, the first touch of System.Web
# (HttpUtility, HttpClient, HttpContext) hands ConfigurationManager over to System.Web's
# configuration for the rest of the process, and the parts keep process-wide state.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null 2>&1 || ! ldconfig -p | grep -q libsqlite3.so.0; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete libsqlite3-0 >/dev/null
fi
export MONO_IOMAP=all
dotnet build NorbeVex.sln -nologo -v q
project=tests/NorbeVex.Tests/NorbeVex.Tests.csproj
classes=$(dotnet test "$project" --no-build --list-tests 2>/dev/null \
  | sed -n '/The following Tests are available/,$p' | tail -n +2 | sed 's/^ *//; s/\.[^.]*$//' | sort -u)
passed=0; failed=0
for class in $classes; do
  out=$(dotnet test "$project" --no-build -nologo --filter "FullyQualifiedName~$class." 2>&1) || true
  line=$(printf '%s\n' "$out" | grep -E '^(Passed|Failed)!' | tail -1)
  p=$(printf '%s' "$line" | sed -n 's/.*Passed: *\([0-9]*\).*/\1/p'); f=$(printf '%s' "$line" | sed -n 's/.*Failed: *\([0-9]*\),.*/\1/p')
  if [ -z "$line" ]; then f=1; p=0; fi
  passed=$((passed + ${p:-0})); failed=$((failed + ${f:-0}))
  if [ "${f:-0}" != 0 ] || [ -z "$line" ]; then printf '%s\n' "$out" | grep -vE 'warning' | tail -40; echo "FAILED: $class"; fi
done
echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
