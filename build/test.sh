#!/bin/sh
# Builds the program and its tests, and runs the tests under mono (README: "Build and test"):
# each test class in a process of its own (Mono's Windows Forms does not outlive many main
# windows in one process), all under one Xvfb display where xvfb-run is at hand.
# Prints a closing line "N passed, N failed"; exits non-zero when the build or a test fails.
cd "$(dirname "$0")/.." || exit 1
if [ -z "$NNTPAPP_IN_XVFB" ] && command -v xvfb-run >/dev/null; then
	NNTPAPP_IN_XVFB=1 exec xvfb-run -a -s "-screen 0 1280x900x24" sh "$0" "$@"
fi
dotnet build tests/NntpApp.Tests/NntpApp.Tests.csproj -nologo -v q || exit 1
runner=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
export MONO_IOMAP=all
dll=tests/NntpApp.Tests/bin/Debug/net48/NntpApp.Tests.dll
# the test classes: those of the built test files that hold a [Fact] or a [Theory]
skip=$(sed -n 's/.*Compile Remove="\([^"]*\)".*/\1/p' tests/NntpApp.Tests/NotYetBuilt.props)
classes=$(cd tests/NntpApp.Tests && find . -name '*.cs' -not -path './obj/*' -not -path './bin/*' | sed 's|^\./||' | while read f; do
	echo "$skip" | grep -qxF "$f" && continue
	grep -qE '\[(Fact|Theory)' "$f" && sed -n 's/^\s*\(public\|internal\)\( sealed\| static\)\? class \([A-Za-z0-9_]*\).*/\3/p' "$f"
done | sort -u)
: > build/test.log
total=0; failed=0; rc=0
for c in $classes; do
	# each class has 300 s; one whose results are out but that hangs in Mono's Windows Forms at exit
	# is ended 20 s later, so that such hangs do not add up to the CI's own bound
	mono "$runner" $dll -noshadow -parallel none -verbose -class "NntpApp.Tests.$c" > build/test.class.log 2>&1 &
	pid=$!; n=0; w=0; r=
	while kill -0 $pid 2>/dev/null; do
		grep -qE "=== TEST EXECUTION SUMMARY ===|^  Finished:" build/test.class.log && w=$((w + 1))
		if [ $n -ge 300 ] || [ $w -gt 20 ]; then kill -9 $pid; r=124; fi
		sleep 1; n=$((n + 1))
	done
	wait $pid; st=$?; [ -n "$r" ] || r=$st
	echo "$c: exit $r after ${n}s"
	# a process that reported its results but hung in Mono's Windows Forms at exit counts by its results
	[ "$r" -eq 124 ] && grep -q "=== TEST EXECUTION SUMMARY ===" build/test.class.log && { echo "$c: hung at exit after its results" >> build/test.log; r=0; }
	cat build/test.class.log >> build/test.log
	line=$(grep -E "Total: [0-9]+" build/test.class.log | tail -1)
	# one that hung, or that Mono aborted while unloading, after its last test and before its
	# summary counts by its tests' lines
	if { [ "$r" -eq 124 ] || [ "$r" -eq 134 ]; } && [ -z "$line" ] && grep -q "^  Finished:" build/test.class.log; then
		echo "$c: hung or aborted at exit after its tests" >> build/test.log; r=0
		line="Total: $(grep -c '\[FINISHED\]' build/test.class.log), Errors: 0, Failed: $(grep -c '\[FAIL\]' build/test.class.log), Skipped: 0"
	fi
	if [ -z "$line" ]; then
		echo "$c: no result (exit $r)" >> build/test.log; failed=$((failed + 1)); rc=1; continue
	fi
	t=$(echo "$line" | sed -E 's/.*Total: ([0-9]+).*/\1/')
	f=$(echo "$line" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
	e=$(echo "$line" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
	s=$(echo "$line" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
	total=$((total + t - s)); failed=$((failed + f + e))
	[ "$r" -eq 0 ] && [ "$f" -eq 0 ] && [ "$e" -eq 0 ] || rc=1
done
rm -f build/test.class.log
# each failure with the first lines of its message
grep -E -A3 "\[FAIL\]|no result" build/test.log | cut -c1-400
echo "$((total - failed)) passed, $failed failed"
[ "$rc" -eq 0 ] && [ "$total" -gt 0 ]
