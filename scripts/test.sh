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

# The test Active Directory domain (Samba AD DC on 127.0.0.1), left running for the next run.
bash "$ROOT/scripts/samba-ad.sh" || { echo "0 passed, 1 failed"; exit 1; }

# The run list names every fixture (every class of the test files: NUnit skips names that hold no test).
awk '/^[ \t]*namespace /{ns=$2; sub(/[;{].*/,"",ns)} /class [A-Za-z0-9_]+/{match($0,/class [A-Za-z0-9_]+/); print ns "." substr($0,RSTART+6,RLENGTH-6)}' \
  $(find */src tests -name '*.cs') > bin/runlist.txt

cd "$ROOT/bin"
# The ADAM security stand-in, on a free port of this run; the test settings are pointed at it.
ADAM_PORT=$((20000 + RANDOM % 20000))
while (echo >/dev/tcp/127.0.0.1/$ADAM_PORT) 2>/dev/null; do ADAM_PORT=$((ADAM_PORT + 1)); done
mono ADAMSecurityService.exe $ADAM_PORT >ADAMSecurityService.log 2>&1 &
ADAM_PID=$!
trap 'kill $ADAM_PID 2>/dev/null' EXIT
sed -i -E "/(ADAM.SecurityService|OrganizationalHierarchyService).URL/ s#http://127\.0\.0\.1:[0-9]+/#http://127.0.0.1:$ADAM_PORT/#g" Quatalia.Framework.Tests.dll.config
# Once System.Web is loaded (HttpRuntime.Cache, SOAP proxies), Mono reads the settings of an unhosted
# program from <calling assembly>.config in its base folder, i.e. System.Web.dll.config.
cp Quatalia.Framework.Tests.dll.config System.Web.dll.config
for i in $(seq 1 50); do (echo >/dev/tcp/127.0.0.1/$ADAM_PORT) 2>/dev/null && break; sleep 0.2; done

# The SQL Server stand-in (stubs/SqlServer) serves the tests on 127.0.0.1,14333 while they run; the lock
# keeps test runs of other checkouts on this machine from sharing or stopping it.
exec 9>>/tmp/quatalia-sqlserverstub.lock
chmod 666 /tmp/quatalia-sqlserverstub.lock 2>/dev/null
flock -w 900 9
mono SqlServerStub.exe 14333 > SqlServerStub.log 2>&1 &
STUB=$!
trap 'kill $ADAM_PID $STUB 2>/dev/null' EXIT
for i in $(seq 50); do (echo > /dev/tcp/127.0.0.1/14333) 2>/dev/null && break; sleep 0.2; done
kill -0 $STUB 2>/dev/null || { echo "SQL Server stand-in did not start:"; cat SqlServerStub.log; }
run_tests() {
  rm -f TestResult.xml
  # A test that hangs fails after ten minutes, and the whole run ends after forty.
  timeout 2400 nunit-console Quatalia.Framework.Tests.dll -nologo -xml=TestResult.xml -runlist=$1 -timeout=600000 2>&1 | tee nunit.log
}
# Mono's LDAP client races when it disposes a connection, closing the socket and then aborting the
# reader thread the close has just woken (README, "Active Directory under Mono"): a
# NullReferenceException from Connection.shutdown, or the whole run aborted.
RACE='Novell\.Directory\.Ldap\.Connection\.shutdown'
# The failed tests of TestResult.xml, one a line: "race <name>" when the race failed it (or its
# fixture's setup), else "other <name>".
failed_tests() {
  awk -v race="$RACE" '/<test-suite type="TestFixture"/ { fixture = 0 }
    /<test-case .*success="False"/ { match($0, /name="[^"]*"/); name = substr($0, RSTART + 6, RLENGTH - 7); raced = fixture; next }
    $0 ~ race { if (name != "") raced = 1; else fixture = 1 }
    name != "" && /<\/test-case>/ { print (raced ? "race " : "other ") name; name = "" }' TestResult.xml
}
run_tests runlist.txt
# A run the race aborted is repeated whole (three times at most).
for again in 1 2 3; do
  [ ! -f TestResult.xml ] && grep -qE "Novell\.Directory\.Ldap\.Connection|type:ThreadAbortException" nunit.log || break
  echo "Mono's LDAP client aborted the run: running the tests again"
  run_tests runlist.txt
done
attr() { grep -oE "<test-results [^>]*" TestResult.xml | grep -oE " $1=\"[0-9]+\"" | grep -oE '[0-9]+'; }
if [ -f TestResult.xml ]; then
  total=$(attr total)
  failed_tests > failed.txt
  failed=$(grep -c '^other ' failed.txt)
  # The tests the race failed run again by name (five times at most), each counted by its last run;
  # every other failure stands.
  for again in 1 2 3 4 5; do
    grep '^race ' failed.txt | cut -d' ' -f2- > rerun.txt
    [ -s rerun.txt ] || break
    echo "Mono's LDAP client raced on a disconnect: running $(wc -l < rerun.txt) test(s) again"
    run_tests rerun.txt
    [ -f TestResult.xml ] && failed_tests > failed.txt && failed=$((failed + $(grep -c '^other ' failed.txt)))
  done
  failed=$((failed + $(grep -c '^race ' failed.txt)))
  passed=$((total - failed))
else
  passed=0; failed=1
fi
kill $STUB 2>/dev/null; wait $STUB 2>/dev/null

# PowerShellObjectTemplates runs in PowerShell 7 (the dotnet tool, installed by .ci/run into /opt/pwsh).
PWSH=$(command -v pwsh || echo /opt/pwsh/pwsh)
ps=$("$PWSH" -NoProfile -File "$ROOT/tests/PowerShell/PowerShellObjectTemplatesTests.ps1" 2>&1)
echo "$ps"
line=$(echo "$ps" | grep -E '^[0-9]+ passed, [0-9]+ failed$' | tail -1)
if [ -n "$line" ]; then
  passed=$((passed + ${line%% passed*})); f=${line##*, }; failed=$((failed + ${f%% failed}))
else
  failed=$((failed + 1))
fi
echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
