# Redis for the distributed locks and semaphores (tests/Services.Tests). Meant to be sourced:
# `source .ci/redis.sh` (as root when redis-server is missing: it installs Debian's redis-server).
# Starts a private Redis on 127.0.0.1 in a temporary folder, without persistence. Exports:
#   BELLAREN_REDIS_PORT     the port (56379 unless set before sourcing)
#   BELLAREN_REDIS_DIR      the server's folder (pid file, log)
#   BELLAREN_container__REDIS__DataSourceConfiguration
#                           the connection string of the REDIS data source, overriding the one in
#                           appsettings.json (section "container")
# `redis_stop` stops the server and removes its folder.
if ! command -v redis-server >/dev/null || ! command -v redis-cli >/dev/null; then
    export DEBIAN_FRONTEND=noninteractive
    apt-get update
    apt-get install -y --no-install-recommends redis-server
fi

BELLAREN_REDIS_PORT="${BELLAREN_REDIS_PORT:-56379}"
BELLAREN_REDIS_DIR="$(mktemp -d /tmp/bellaren-redis.XXXXXX)"
redis-server --bind 127.0.0.1 --port "$BELLAREN_REDIS_PORT" --dir "$BELLAREN_REDIS_DIR" \
    --pidfile "$BELLAREN_REDIS_DIR/redis.pid" --logfile "$BELLAREN_REDIS_DIR/log" \
    --save '' --appendonly no --daemonize yes
for _i in $(seq 1 50); do
    if redis-cli -h 127.0.0.1 -p "$BELLAREN_REDIS_PORT" ping 2>/dev/null | grep -q PONG; then break; fi
    sleep 0.1
done
unset _i
redis-cli -h 127.0.0.1 -p "$BELLAREN_REDIS_PORT" ping >/dev/null

BELLAREN_container__REDIS__DataSourceConfiguration="127.0.0.1:$BELLAREN_REDIS_PORT"
export BELLAREN_REDIS_PORT BELLAREN_REDIS_DIR BELLAREN_container__REDIS__DataSourceConfiguration

redis_stop() {
    redis-cli -h 127.0.0.1 -p "$BELLAREN_REDIS_PORT" shutdown nosave >/dev/null 2>&1 || true
    rm -rf "$BELLAREN_REDIS_DIR"
}
