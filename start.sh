#!/usr/bin/env bash
# Builds GARNOLIA if needed and starts it on 127.0.0.1 (see scripts/site.sh for the ports).
# The site runs from a copy of its root GARNOLIA/ in .run/site, which keeps the site's own data
# (settings, install.lock, logs, files) between starts; the stand-in keeps its data in .run/sqlserver.db.
# ./start.sh stop stops it.
. "$(dirname "$0")/scripts/site.sh"
mkdir -p "$RUN_DIR"
stop_all
[ "${1:-}" = stop ] && exit 0
build_all || exit 1
sync_site "$RUN_DIR/site"
start_all "$RUN_DIR/site" "$RUN_DIR/sqlserver.db" || { echo "start failed; logs in $RUN_DIR" >&2; stop_all; exit 1; }
echo "GARNOLIA is running at http://127.0.0.1:$SITE_PORT/"
echo "A new site first asks for /_admin/install; connection string of the SQL Server stand-in:"
echo "  Data Source=127.0.0.1,$SQLSERVER_PORT;Initial Catalog=GARNOLIA;User ID=sa;Password=sa"
