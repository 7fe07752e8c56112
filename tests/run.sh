#!/usr/bin/env bash
# The test command: builds the stand-ins of stubs/ and the program, runs the tests under Xvfb
# and prints "N passed, N failed" from the results.
set -uo pipefail
cd "$(dirname "$0")/.."
bash stubs/build.sh || exit 1
rm -rf tests/TestResults
export MONO_IOMAP=all
LD_PRELOAD="$PWD/stubs/libptyshim.so" LD_LIBRARY_PATH="$PWD/stubs${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}" \
  xvfb-run -a dotnet test tests/Tests.csproj --logger "trx;LogFileName=results.trx" "$@"
status=$?
python3 - <<'PY'
import glob, xml.etree.ElementTree as E
n = {"passed": 0, "failed": 0}
for f in glob.glob("tests/TestResults/*.trx"):
    c = E.parse(f).getroot().find(".//{*}Counters")
    n["passed"] += int(c.get("passed")); n["failed"] += int(c.get("failed"))
print("%d passed, %d failed" % (n["passed"], n["failed"]))
PY
exit $status
