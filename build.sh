#!/usr/bin/env bash
# ./build.sh          builds the solution into bin/
# ./build.sh test     builds, then runs the xunit tests under Mono (on an Xvfb display when there
#                     is none) in a fresh working folder, and prints "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")"
root=$(pwd)

build() {
    dotnet build QualaRix.sln -nologo -v q -clp:ErrorsOnly
    # The code runs adb as <exe folder> + "ScreenShot\snadb.exe"; Mono's Process.Start reads
    # the backslash as a folder separator.
    mkdir -p bin/ScreenShot
    cp bin/snadb.exe bin/ScreenShot/snadb.exe
    # The phone agent app the program installs on a phone that lacks it (the stand-in's).
    cp stubs/phone/sample/apks/com.zalronia.market.apk bin/ScreenShot/SNSuite.apk
}

run_tests() {
    # The runner sits beside the tests and runs them in its own domain, so the code under test
    # sees bin/ as its exe folder, as the programs do.
    cp ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/* bin/
    local runner="$root/bin/xunit.console.exe"
    local work
    work=$(mktemp -d)
    # xunit runs the tests in the folder of the test assembly, bin/. The code's Windows paths
    # (C:\Users\Public\..., AppFiles\<package>.apk) are plain file names here, so they land
    # there: each run starts without them. ADBCommand starts adb in "C:\", which must exist.
    rm -rf bin/C:* bin/AppFiles*
    mkdir -p "bin/C:\\"
    local xml="$work/results.xml"
    local xvfb=""
    if [ -z "${DISPLAY:-}" ]; then
        # Xvfb picks a free display itself and writes its number once it is ready (xvfb-run -a
        # can hand on a display whose server is not up yet). -noreset: by default the server resets
        # when its last client leaves, and a test that opens the display then can find none.
        Xvfb -displayfd 3 -noreset -screen 0 1280x1024x24 -nolisten tcp 3>"$work/display" >/dev/null 2>&1 &
        xvfb=$!
        for _ in $(seq 100); do [ -s "$work/display" ] && break; sleep 0.1; done
        export DISPLAY=":$(cat "$work/display")"
    fi
    set +e
    (cd "$work" && mono "$runner" "$root/bin/QualaRix.Tests.dll" -parallel none -noappdomain -xml "$xml")
    local rc=$?
    [ -n "$xvfb" ] && kill "$xvfb"
    set -e
    python3 - "$xml" <<'PY'
import sys, xml.etree.ElementTree as ET
try:
    a = ET.parse(sys.argv[1]).getroot().find("assembly")
    total, failed = int(a.get("total")), int(a.get("failed")) + int(a.get("errors", 0))
    skipped = int(a.get("skipped"))
except Exception:
    total, failed, skipped = 0, 1, 0
print(f"{total - failed - skipped} passed, {failed} failed" + (f", {skipped} skipped" if skipped else ""))
PY
    return $rc
}

case "${1:-build}" in
    build) build ;;
    test) build; run_tests ;;
    *) echo "usage: $0 [build|test]" >&2; exit 2 ;;
esac
