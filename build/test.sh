#!/bin/sh
# Builds the program and its tests, and runs the tests under mono (README: "Build and test").
# Prints a closing line "N passed, N failed"; exits non-zero when the build or a test fails.
cd "$(dirname "$0")/.." || exit 1
dotnet build tests/NntpApp.Tests/NntpApp.Tests.csproj -nologo -v q || exit 1
runner=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
run=""
[ -z "$DISPLAY" ] && command -v xvfb-run >/dev/null && run="xvfb-run -a"
export MONO_IOMAP=all
$run mono "$runner" tests/NntpApp.Tests/bin/Debug/net48/NntpApp.Tests.dll -noshadow -parallel none > build/test.log 2>&1
rc=$?
cat build/test.log
line=$(grep -E "Total: [0-9]+" build/test.log | tail -1)
total=$(echo "$line" | sed -E 's/.*Total: ([0-9]+).*/\1/')
failed=$(echo "$line" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
errors=$(echo "$line" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
skipped=$(echo "$line" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
[ -n "$total" ] || { echo "0 passed, 1 failed"; exit 1; }
echo "$((total - failed - errors - skipped)) passed, $((failed + errors)) failed"
[ "$rc" -eq 0 ] && [ "$failed" -eq 0 ] && [ "$errors" -eq 0 ] && [ "$total" -gt 0 ]
