#!/usr/bin/env bash
# Builds the solution and runs the tests under Mono. Starts what the tests reach when it isn't
# running: MariaDB (127.0.0.1, database dbo, user lis) and the SMTP stand-in on 127.0.0.1:25.
# Ends with the line "N passed, N failed"; exits non-zero when a test fails.
set -eu
cd "$(dirname "$0")"
dotnet build peltaRia.sln -nologo -v q
bash lis-db.sh
SMTP_LOG=$(pwd)/run/test-smtp.log
mkdir -p "$(dirname "$SMTP_LOG")"
smtp=""
if ! (exec 3<>/dev/tcp/127.0.0.1/25) 2>/dev/null; then
  /usr/bin/python3 -u -m aiosmtpd -n -l 127.0.0.1:25 > "$SMTP_LOG" 2>&1 & smtp=$!
  sleep 2
else
  SMTP_LOG=$(pwd)/run/smtp.log   # the start script's SMTP stand-in
fi
export SMTP_LOG
set +e
MONO_IOMAP=all mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe tests/peltaRia.Tests/bin/Debug/net48/peltaRia.Tests.dll -noshadow 2>&1 | tee run/test.log
status=${PIPESTATUS[0]}
[ -n "$smtp" ] && kill "$smtp"
summary=$(grep -E "Total: [0-9]+" run/test.log | tail -1)
total=$(echo "$summary" | sed -E 's/.*Total: ([0-9]+).*/\1/')
errors=$(echo "$summary" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
failed=$(echo "$summary" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
skipped=$(echo "$summary" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
[ -n "$summary" ] || { echo "0 passed, 1 failed"; exit 1; }
echo "$((total - errors - failed - skipped)) passed, $((errors + failed)) failed"
[ "$status" = 0 ] && [ $((errors + failed)) = 0 ]
