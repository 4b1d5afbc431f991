#!/usr/bin/env bash
# Prepares this machine to build, run and test the bridge under Mono; source it:
#   . scripts/env.sh
# Installs the missing Debian packages, starts Xvfb :99 and cupsd, and adds the cups-pdf
# queue "PDF" as the default printer. Services write their output to /tmp/bridge-*.log.

packages="mono-complete libgdiplus xvfb xsel xdotool cups printer-driver-cups-pdf poppler-utils libx11-dev gcc"
missing=""
for package in $packages; do
    dpkg -s "$package" >/dev/null 2>&1 || missing="$missing $package"
done
if [ -n "$missing" ]; then
    apt-get update >/tmp/bridge-apt.log 2>&1
    DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends $missing >>/tmp/bridge-apt.log 2>&1 \
        || { echo "apt-get install failed, see /tmp/bridge-apt.log" >&2; return 1 2>/dev/null || exit 1; }
fi

export DISPLAY="${DISPLAY:-:99}"
export MONO_IOMAP=all

if ! xdotool getdisplaygeometry >/dev/null 2>&1; then
    (Xvfb "$DISPLAY" -screen 0 1280x1024x24 >/tmp/bridge-xvfb.log 2>&1 &)
    for _ in $(seq 50); do xdotool getdisplaygeometry >/dev/null 2>&1 && break; sleep 0.1; done
fi

if ! pgrep -x cupsd >/dev/null; then
    (cupsd >/tmp/bridge-cupsd.log 2>&1 &)
    for _ in $(seq 50); do lpstat -r 2>/dev/null | grep -q "is running" && break; sleep 0.1; done
fi

if ! lpstat -p PDF >/dev/null 2>&1; then
    lpadmin -p PDF -v cups-pdf:/ -E -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd
fi
lpadmin -d PDF
