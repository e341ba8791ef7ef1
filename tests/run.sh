#!/usr/bin/env bash
# Builds everything and runs the tests under Mono; prints "N passed, N failed".
set -u
cd "$(dirname "$0")/.."
ROOT=$PWD
dotnet build Telsavex.ADOM.sln -nologo -v q || exit 1

RUNNER=$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe
T=$(mktemp -d)
export MONO_REGISTRY_PATH=$T/registry HOME=$T/home TMPDIR=$T/tmp
mkdir -p "$MONO_REGISTRY_PATH" "$HOME" "$TMPDIR"

Xvfb :97 -screen 0 1024x768x24 >/dev/null 2>&1 &
XVFB=$!
export DISPLAY=:97

bash "$ROOT/stubs/directory.sh" start "$T/dc" >"$T/directory.log" 2>&1 || { cat "$T/directory.log"; echo "the test directory did not start"; }

# the tests run as the domain user alice (Environment.UserName comes from USER)
USER=alice mono "$RUNNER" "$ROOT/tests/Telsavex.Adom.Tests/bin/Debug/net48/Telsavex.Adom.Tests.dll" -xml "$T/results.xml" -noshadow
status=$?
bash "$ROOT/stubs/directory.sh" stop "$T/dc"
kill $XVFB

if [ -f "$T/results.xml" ]; then
  a=$(grep -o '<assembly [^>]*>' "$T/results.xml" | head -1)
  v() { echo "$a" | sed -n "s/.* $1=\"\([0-9]*\)\".*/\1/p"; }
  echo "$(v passed) passed, $(v failed) failed, $(v skipped) skipped"
else
  echo "0 passed, 1 failed"; status=1
fi
rm -rf "$T"
exit $status
