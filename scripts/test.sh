#!/usr/bin/env bash
# Builds everything and runs the NUnit 2.6.4 test assembly under Mono.
# Ends with the line "N passed, N failed"; exits non-zero when the build breaks or a test fails.
set -u
cd "$(dirname "$0")/.."
ROOT=$(pwd)
export TZ=America/New_York LANG=en_US.UTF-8 LC_ALL=en_US.UTF-8
export MONO_EVENTLOG_TYPE="local:$ROOT/bin/eventlog"
mkdir -p "$ROOT/bin/eventlog/Application"

dotnet build Quatalia.sln -nologo -v q || { echo "0 passed, 1 failed"; exit 1; }

cd "$ROOT/bin"
# The SQL Server stand-in (stubs/SqlServer) serves the tests on 127.0.0.1,14333 while they run; the lock
# keeps test runs of other checkouts on this machine from sharing or stopping it.
exec 9>/tmp/quatalia-sqlserverstub.lock
flock -w 900 9
mono SqlServerStub.exe 14333 > SqlServerStub.log 2>&1 &
STUB=$!
trap 'kill $STUB 2>/dev/null' EXIT
for i in $(seq 50); do (echo > /dev/tcp/127.0.0.1/14333) 2>/dev/null && break; sleep 0.2; done
rm -f TestResult.xml
nunit-console Quatalia.Framework.Tests.dll -nologo -xml=TestResult.xml
rc=$?
kill $STUB 2>/dev/null; wait $STUB 2>/dev/null
attr() { grep -oE "<test-results [^>]*" TestResult.xml | grep -oE " $1=\"[0-9]+\"" | grep -oE '[0-9]+'; }
if [ -f TestResult.xml ]; then
  total=$(attr total); errors=$(attr errors); failures=$(attr failures)
  failed=$((errors + failures)); passed=$((total - failed))
else
  passed=0; failed=1
fi
echo "$passed passed, $failed failed"
[ "$rc" = 0 ] && [ "$failed" = 0 ]
