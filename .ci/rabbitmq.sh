# RabbitMQ for the queued commands, events and message pipes (tests/Queue.Tests). Meant to be
# sourced as root: `source .ci/rabbitmq.sh`. Installs Debian's rabbitmq-server when missing, starts a
# private node (own node name, own epmd and distribution ports, data and logs in a temporary folder)
# listening for AMQP on 127.0.0.1, waits until it is up and creates the virtual host and user that
# the shipped rabbitmq.json names (bellaren / bellaren, password bellaren). Exports:
#   BELLAREN_RABBITMQ_PORT  the AMQP port (55672 unless set before sourcing)
#   BELLAREN_RABBITMQ_DIR   the node's folder (data, logs, cookie)
#   BELLAREN_RABBITMQ       the connection string of that virtual host (as rabbitmq.json has it)
# `rabbitmq_stop` stops the node and its epmd and removes its folder.
if [ ! -x /usr/lib/rabbitmq/bin/rabbitmq-server ]; then
    export DEBIAN_FRONTEND=noninteractive
    apt-get update
    apt-get install -y --no-install-recommends rabbitmq-server
fi

_free_port() {
    python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1",0)); print(s.getsockname()[1]); s.close()'
}

BELLAREN_RABBITMQ_PORT="${BELLAREN_RABBITMQ_PORT:-55672}"
BELLAREN_RABBITMQ_DIR="$(mktemp -d /tmp/bellaren-rabbitmq.XXXXXX)"
_rabbitmq_env() {
    env HOME="$BELLAREN_RABBITMQ_DIR" \
        ERL_EPMD_PORT="$_RABBITMQ_EPMD_PORT" ERL_EPMD_ADDRESS=127.0.0.1 \
        RABBITMQ_NODENAME="bellaren@localhost" \
        RABBITMQ_NODE_IP_ADDRESS=127.0.0.1 RABBITMQ_NODE_PORT="$BELLAREN_RABBITMQ_PORT" \
        RABBITMQ_DIST_PORT="$_RABBITMQ_DIST_PORT" \
        RABBITMQ_SERVER_ADDITIONAL_ERL_ARGS="-kernel inet_dist_use_interface {127,0,0,1}" \
        RABBITMQ_MNESIA_BASE="$BELLAREN_RABBITMQ_DIR/mnesia" RABBITMQ_LOG_BASE="$BELLAREN_RABBITMQ_DIR/log" \
        RABBITMQ_ENABLED_PLUGINS_FILE="$BELLAREN_RABBITMQ_DIR/enabled_plugins" \
        RABBITMQ_CONFIG_FILE="$BELLAREN_RABBITMQ_DIR/rabbitmq" RABBITMQ_PID_FILE="$BELLAREN_RABBITMQ_DIR/pid" \
        "$@"
}
_RABBITMQ_EPMD_PORT="$(_free_port)"
_RABBITMQ_DIST_PORT="$(_free_port)"
echo "[]." > "$BELLAREN_RABBITMQ_DIR/enabled_plugins"
_rabbitmq_env /usr/lib/rabbitmq/bin/rabbitmq-server > "$BELLAREN_RABBITMQ_DIR/server.out" 2>&1 &
_rabbitmq_env timeout 120 /usr/lib/rabbitmq/bin/rabbitmqctl -q wait --timeout 110 "$BELLAREN_RABBITMQ_DIR/pid" >/dev/null \
    || { cat "$BELLAREN_RABBITMQ_DIR/server.out"; echo "RabbitMQ did not start" >&2; return 1 2>/dev/null || exit 1; }
_rabbitmq_env /usr/lib/rabbitmq/bin/rabbitmqctl -q add_vhost bellaren
_rabbitmq_env /usr/lib/rabbitmq/bin/rabbitmqctl -q add_user bellaren bellaren
_rabbitmq_env /usr/lib/rabbitmq/bin/rabbitmqctl -q set_permissions -p bellaren bellaren '.*' '.*' '.*'

BELLAREN_RABBITMQ="host=127.0.0.1:$BELLAREN_RABBITMQ_PORT;virtualHost=bellaren;username=bellaren;password=bellaren"
export BELLAREN_RABBITMQ_PORT BELLAREN_RABBITMQ_DIR BELLAREN_RABBITMQ

rabbitmq_stop() {
    _rabbitmq_env /usr/lib/rabbitmq/bin/rabbitmqctl -q stop "$BELLAREN_RABBITMQ_DIR/pid" >/dev/null 2>&1 || true
    _rabbitmq_env epmd -port "$_RABBITMQ_EPMD_PORT" -kill >/dev/null 2>&1 || true
    rm -rf "$BELLAREN_RABBITMQ_DIR"
}
