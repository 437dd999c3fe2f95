#!/bin/sh
# Test network for the tests and tries of the device jobs (run as root): the namespace of
# stubs/ProfinetDevice/netns.sh with the PROFINET device stand-in (2 devices, 192.168.250.11-12; 2 RCDP devices,
# 192.168.250.31-32) and the RTLS device stand-in (3 devices, 192.168.250.101-103; device 3 refuses TCP) on its far end.
# The scan interface on this side is pni0 (192.168.250.1/24, MAC 02:50:4e:49:ff:01).
# Usage: stubs/testnet.sh up | down.  Logs: /tmp/pnidevice.log, /tmp/rtlsdevice.log
here=$(cd "$(dirname "$0")" && pwd)
case "$1" in
  up)
    sh "$here/ProfinetDevice/netns.sh" up || exit 1
    ip netns exec pnidev ip route add local 192.168.250.96/27 dev lo || exit 1
    dotnet build "$here/ProfinetDevice" -c Release -o /tmp/pnidevice >/dev/null || exit 1
    dotnet build "$here/RtlsDevice" -c Release -o /tmp/rtlsdevice >/dev/null || exit 1
    ip netns exec pnidev dotnet /tmp/pnidevice/ProfinetDevice.dll --devices 2 --rcdp-devices 2 >/tmp/pnidevice.log 2>&1 &
    echo $! >/tmp/pnidevice.pid
    ip netns exec pnidev dotnet /tmp/rtlsdevice/RtlsDevice.dll --ip 192.168.250.101 --gateway 192.168.250.1 \
      --lm 192.168.250.1 --devices 3 --no-tcp 3 >/tmp/rtlsdevice.log 2>&1 &
    echo $! >/tmp/rtlsdevice.pid
    for i in $(seq 1 60); do
      grep -q ready /tmp/pnidevice.log && grep -q ready /tmp/rtlsdevice.log && exit 0
      sleep 0.5
    done
    echo "stand-ins not ready" >&2; exit 1 ;;
  down)
    for f in /tmp/pnidevice.pid /tmp/rtlsdevice.pid; do [ -f "$f" ] && kill "$(cat "$f")" 2>/dev/null; rm -f "$f"; done
    sh "$here/ProfinetDevice/netns.sh" down ;;
  *) echo "usage: $0 up|down" >&2; exit 2 ;;
esac
