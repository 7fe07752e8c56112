#!/usr/bin/env bash
# The test command: builds the stand-ins of stubs/ and the program, runs the tests under Xvfb
# and prints "N passed, N failed" from the results. Each test class runs in its own test host;
# a class whose host process crashes (Mono aborts the run, no test failed) runs once more.
# Arguments, such as --filter X, run one test host with them instead.
set -uo pipefail
cd "$(dirname "$0")/.."
bash stubs/build.sh || exit 1
dotnet build -v q -nologo tests/Tests.csproj || exit 1
rm -rf tests/TestResults
export MONO_IOMAP=all
export LD_PRELOAD="$PWD/stubs/libptyshim.so" LD_LIBRARY_PATH="$PWD/stubs${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
status=0
run() {
  xvfb-run -a dotnet test tests/Tests.csproj --no-build --logger "trx;LogFileName=$1.trx" "${@:2}" 2>&1 | tee /tmp/test-$1.log
}
if [ $# -gt 0 ]; then
  run all "$@" || status=1
else
  for class in $(grep -l "\[Fact\]\|\[Theory\]" tests/*.cs | xargs grep -ho "public class [A-Za-z]*" | awk '{print $3}'); do
    if ! run "$class" --filter "FullyQualifiedName~Tests.$class."; then
      if grep -q "Test Run Aborted" /tmp/test-$class.log && ! grep -q "^  Failed " /tmp/test-$class.log; then
        echo "test host of $class crashed; running $class again"
        rm -f "tests/TestResults/$class.trx"
        run "$class" --filter "FullyQualifiedName~Tests.$class." || status=1
      else
        status=1
      fi
    fi
  done
fi
python3 - <<'PY'
import glob, xml.etree.ElementTree as E
n = {"passed": 0, "failed": 0}
for f in glob.glob("tests/TestResults/*.trx"):
    c = E.parse(f).getroot().find(".//{*}Counters")
    n["passed"] += int(c.get("passed")); n["failed"] += int(c.get("failed"))
print("%d passed, %d failed" % (n["passed"], n["failed"]))
PY
exit $status
