# SoftHSM2 for the vHSM tests (tests/Vhsm.Tests). Meant to be sourced: `source .ci/softhsm2.sh`.
# Installs Debian's softhsm2 when missing, makes a private token directory and configuration in a
# temporary folder, initializes one token there and exports what the tests read:
#   SOFTHSM2_CONF        the SoftHSM2 configuration (read by libsofthsm2 and by softhsm2-util)
#   VHSM_SOFTHSM_LIB     the PKCS#11 library (Cryptoki)
#   VHSM_SOFTHSM_UTIL    softhsm2-util
#   VHSM_SOFTHSM_LABEL   the label of the initialized token
#   VHSM_SOFTHSM_PIN     its user PIN (the SO PIN is the same)
#   VHSM_PKCS11_LIB      a copy of the library for the PKCS11 type (a library is initialized once per
#   VHSM_UTIMACO_LIB     process and path, so each backend type gets its own copy); the Utimaco
#                        CryptoServer cannot be had, SoftHSM2 stands in for its standard PKCS#11 calls
#   VHSM_UTIMACO_LABEL   a second token, used through the UTIMACO type
if ! command -v softhsm2-util >/dev/null 2>&1; then
    export DEBIAN_FRONTEND=noninteractive
    apt-get update
    apt-get install -y --no-install-recommends softhsm2
fi

VHSM_SOFTHSM_LIB=""
for _lib in /usr/lib/softhsm/libsofthsm2.so /usr/lib/*-linux-gnu/softhsm/libsofthsm2.so; do
    if [ -f "$_lib" ]; then VHSM_SOFTHSM_LIB="$_lib"; break; fi
done
unset _lib
VHSM_SOFTHSM_UTIL="$(command -v softhsm2-util)"

VHSM_SOFTHSM_DIR="$(mktemp -d /tmp/vhsm-softhsm.XXXXXX)"
mkdir -p "$VHSM_SOFTHSM_DIR/tokens"
cat > "$VHSM_SOFTHSM_DIR/softhsm2.conf" <<CONF
directories.tokendir = $VHSM_SOFTHSM_DIR/tokens
objectstore.backend = file
log.level = ERROR
slots.removable = false
CONF
SOFTHSM2_CONF="$VHSM_SOFTHSM_DIR/softhsm2.conf"

VHSM_SOFTHSM_LABEL="vhsm-ci"
VHSM_SOFTHSM_PIN="1234"
SOFTHSM2_CONF="$SOFTHSM2_CONF" "$VHSM_SOFTHSM_UTIL" --init-token --free \
    --label "$VHSM_SOFTHSM_LABEL" --pin "$VHSM_SOFTHSM_PIN" --so-pin "$VHSM_SOFTHSM_PIN" >/dev/null

VHSM_UTIMACO_LABEL="vhsm-ci-utimaco"
SOFTHSM2_CONF="$SOFTHSM2_CONF" "$VHSM_SOFTHSM_UTIL" --init-token --free \
    --label "$VHSM_UTIMACO_LABEL" --pin "$VHSM_SOFTHSM_PIN" --so-pin "$VHSM_SOFTHSM_PIN" >/dev/null

mkdir -p "$VHSM_SOFTHSM_DIR/lib/native" "$VHSM_SOFTHSM_DIR/lib/utimaco"
VHSM_PKCS11_LIB="$VHSM_SOFTHSM_DIR/lib/native/libsofthsm2.so"
VHSM_UTIMACO_LIB="$VHSM_SOFTHSM_DIR/lib/utimaco/libsofthsm2.so"
cp -L "$VHSM_SOFTHSM_LIB" "$VHSM_PKCS11_LIB"
cp -L "$VHSM_SOFTHSM_LIB" "$VHSM_UTIMACO_LIB"

export SOFTHSM2_CONF VHSM_SOFTHSM_DIR VHSM_SOFTHSM_LIB VHSM_SOFTHSM_UTIL VHSM_SOFTHSM_LABEL VHSM_SOFTHSM_PIN
export VHSM_PKCS11_LIB VHSM_UTIMACO_LIB VHSM_UTIMACO_LABEL
