# PostgreSQL for TestRole's database tests (tests/Backend.Tests). Meant to be sourced as root:
# `source .ci/postgres.sh`. Installs Debian's postgresql when initdb/pg_ctl are missing, creates a
# private cluster in a temporary folder owned by the postgres user, starts it on 127.0.0.1 and
# creates the database and user the shipped configuration names. Exports:
#   BELLAREN_PG_PORT        the port of the cluster (55432 unless set before sourcing)
#   BELLAREN_PG_DIR         the cluster folder (data, socket, log)
#   BELLAREN_PG_BIN         the folder of initdb/pg_ctl/psql
#   BELLAREN_TEST_DB        the connection string of the TEST data source
# The program takes the TEST data source from the environment (configuration section "container"):
#   BELLAREN_container__0__Key=TEST BELLAREN_container__0__DataSourceType=S26729
#   BELLAREN_container__0__DataSourceConfiguration="$BELLAREN_TEST_DB"
# `postgres_stop` stops the cluster and removes its folder.
_pg_bin() {
    for _d in /usr/lib/postgresql/*/bin; do
        if [ -x "$_d/initdb" ] && [ -x "$_d/pg_ctl" ]; then echo "$_d"; fi
    done | sort -V | tail -n 1
}

BELLAREN_PG_BIN="$(_pg_bin)"
if [ -z "$BELLAREN_PG_BIN" ]; then
    export DEBIAN_FRONTEND=noninteractive
    apt-get update
    apt-get install -y --no-install-recommends postgresql
    BELLAREN_PG_BIN="$(_pg_bin)"
fi
unset -f _pg_bin

BELLAREN_PG_PORT="${BELLAREN_PG_PORT:-55432}"
BELLAREN_PG_DIR="$(mktemp -d /tmp/bellaren-pg.XXXXXX)"
chown postgres "$BELLAREN_PG_DIR"
su postgres -s /bin/sh -c "'$BELLAREN_PG_BIN/initdb' -D '$BELLAREN_PG_DIR/data' -U postgres --auth=trust" >/dev/null
su postgres -s /bin/sh -c "'$BELLAREN_PG_BIN/pg_ctl' -D '$BELLAREN_PG_DIR/data' -w -l '$BELLAREN_PG_DIR/log' \
    -o \"-p $BELLAREN_PG_PORT -k '$BELLAREN_PG_DIR' -c listen_addresses=127.0.0.1\" start" >/dev/null

"$BELLAREN_PG_BIN/psql" -h 127.0.0.1 -p "$BELLAREN_PG_PORT" -U postgres -v ON_ERROR_STOP=1 -q \
    -c "create user bellaren" -c "create database bellaren_test owner bellaren"

BELLAREN_TEST_DB="Host=127.0.0.1;Port=$BELLAREN_PG_PORT;Database=bellaren_test;Username=bellaren"
export BELLAREN_PG_PORT BELLAREN_PG_DIR BELLAREN_PG_BIN BELLAREN_TEST_DB

postgres_stop() {
    su postgres -s /bin/sh -c "'$BELLAREN_PG_BIN/pg_ctl' -D '$BELLAREN_PG_DIR/data' -m fast -w stop" >/dev/null
    rm -rf "$BELLAREN_PG_DIR"
}
