#!/bin/bash
# Stand-in for the device that JalmeNo writes to over a serial port: a pseudo-terminal pair made
# by socat. The program opens $JALMENO_PORT; whatever it writes arrives at $JALMENO_DEVICE, the
# device's side. Builds the ioctl shim (ptyshim.c), starts socat, runs the command that it is
# given with the shim preloaded and both paths in its environment, and stops socat when the
# command ends. Usage: stubs/device.sh COMMAND [ARGUMENTS...]
set -e
here="$(cd "$(dirname "$0")" && pwd)"
work="$(mktemp -d)"
trap 'kill $socat_pid 2>/dev/null; rm -rf "$work"' EXIT

gcc -shared -fPIC -o "$work/ptyshim.so" "$here/ptyshim.c" -ldl

export JALMENO_PORT="$work/port" JALMENO_DEVICE="$work/device"
socat pty,raw,echo=0,link="$JALMENO_PORT" pty,raw,echo=0,link="$JALMENO_DEVICE" &
socat_pid=$!
for i in $(seq 50); do
    [ -e "$JALMENO_PORT" ] && [ -e "$JALMENO_DEVICE" ] && break
    sleep 0.1
done

LD_PRELOAD="$work/ptyshim.so" "$@"
