#!/usr/bin/env bash
# Builds GARNOLIA and its tests, starts the SQL Server stand-in and a copy of the site (so the tests
# leave the checkout as it was), runs every test under Mono and prints "N passed, N failed".
export SITE_PORT=${SITE_PORT:-18080} FASTCGI_PORT=${FASTCGI_PORT:-19000} SQLSERVER_PORT=${SQLSERVER_PORT:-14331}
export RUN_DIR=${RUN_DIR:-$(cd "$(dirname "$0")" && pwd)/.run/test}
. "$(dirname "$0")/scripts/site.sh"
rm -rf "$RUN_DIR" && mkdir -p "$RUN_DIR"
build_all || exit 1
dotnet build -nologo -v q "$TOP/tests/GARNOLIA.Tests/GARNOLIA.Tests.csproj" >>"$RUN_DIR/build.log" 2>&1 || { cat "$RUN_DIR/build.log"; exit 1; }
sync_site "$RUN_DIR/site"
trap stop_all EXIT
start_all "$RUN_DIR/site" "$RUN_DIR/sqlserver.db" || { echo "start failed; logs in $RUN_DIR" >&2; exit 1; }
# a second stand-in for the tests that call the database layer and the API in-process
start_sqlserver sqlserver-tests $((SQLSERVER_PORT + 1)) "$RUN_DIR/sqlserver-tests.db" || exit 1
export GARNOLIA_SITE="http://127.0.0.1:$SITE_PORT"
export GARNOLIA_SQL="Data Source=127.0.0.1,$SQLSERVER_PORT;Initial Catalog=GARNOLIA;User ID=sa;Password=sa"
export GARNOLIA_TEST_SQL="Data Source=127.0.0.1,$((SQLSERVER_PORT + 1));Initial Catalog=GARNOLIA;User ID=sa;Password=sa"
export GARNOLIA_TEST_DIR="$RUN_DIR/api"
mono "$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  "$TOP/tests/GARNOLIA.Tests/bin/Debug/net48/GARNOLIA.Tests.dll" -noshadow "$@" | tee "$RUN_DIR/tests.log"
summary=$(grep -E "Total: [0-9]+" "$RUN_DIR/tests.log" | tail -n 1)
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$summary"); failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$summary")
errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$summary"); skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$summary")
failed=$(( ${failed:-0} + ${errors:-0} ))
echo "$(( ${total:-0} - failed - ${skipped:-0} )) passed, $failed failed"
[ -n "$summary" ] && [ "$failed" -eq 0 ]
