#!/usr/bin/env bash
# The test command: builds the stand-ins of stubs/ and the program, runs the tests under Xvfb
# and prints "N passed, N failed" from the results. Each test class runs in its own test host;
# a class whose host process crashes (Mono aborts the run, no test failed) runs once more, and a
# second crash counts as one failed test.
# Arguments, such as --filter X, run one test host with them instead.
set -uo pipefail
cd "$(dirname "$0")/.."
bash stubs/build.sh || exit 1
dotnet build -v q -nologo tests/Tests.csproj || exit 1
rm -rf tests/TestResults
export MONO_IOMAP=all
export LD_PRELOAD="$PWD/stubs/libptyshim.so" LD_LIBRARY_PATH="$PWD/stubs${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
status=0
lost=0
run() {
  xvfb-run -a dotnet test tests/Tests.csproj --no-build --logger "trx;LogFileName=$1.trx" "${@:2}" 2>&1 | tee /tmp/test-$1.log
}
# A run that failed with no failed test in its log lost its tests (host crash, no result): one failure.
failed() {
  status=1
  grep -q "^  Failed " /tmp/test-$1.log || lost=$((lost + 1))
}
if [ $# -gt 0 ]; then
  run all "$@" || failed all
else
  for class in $(grep -l "\[Fact\]\|\[Theory\]" tests/*.cs | xargs grep -ho "public class [A-Za-z]*" | awk '{print $3}'); do
    if ! run "$class" --filter "FullyQualifiedName~Tests.$class."; then
      if grep -q "Test Run Aborted" /tmp/test-$class.log && ! grep -q "^  Failed " /tmp/test-$class.log; then
        echo "test host of $class crashed; running $class again"
        rm -f "tests/TestResults/$class.trx"
        run "$class" --filter "FullyQualifiedName~Tests.$class." || failed "$class"
      else
        failed "$class"
      fi
    fi
  done
fi
LOST=$lost STATUS=$status python3 - <<'PY'
import glob, os, xml.etree.ElementTree as E
n = {"passed": 0, "failed": int(os.environ["LOST"])}
for f in glob.glob("tests/TestResults/*.trx"):
    try:
        c = E.parse(f).getroot().find(".//{*}Counters")
    except E.ParseError:
        c = None
    if c is not None:
        n["passed"] += int(c.get("passed", 0)); n["failed"] += int(c.get("failed", 0))
if os.environ["STATUS"] != "0" and n["failed"] == 0:
    n["failed"] = 1
print("%d passed, %d failed" % (n["passed"], n["failed"]))
PY
exit $status
