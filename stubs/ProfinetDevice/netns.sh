#!/bin/sh
# Test network for the PROFINET device stand-in (stubs/ProfinetDevice): a veth pair whose device end
# lives in a network namespace of its own; frames on it reach only these two ends.
# Usage (root): netns.sh up | down.  "up" first removes what an earlier "up" left.
# The host end gets a fixed MAC, so that the app setting that selects the scan interface by MAC stays valid.
NS=${PNI_NS:-pnidev}; HOST_IF=${PNI_HOST_IF:-pni0}; DEV_IF=${PNI_DEV_IF:-pnidev0}
HOST_MAC=${PNI_HOST_MAC:-02:50:4e:49:ff:01}; NET=${PNI_NET:-192.168.250}
case "$1" in
  up|down)
    ip link del "$HOST_IF" 2>/dev/null; ip netns del "$NS" 2>/dev/null
    [ "$1" = down ] && exit 0
    set -e
    ip netns add "$NS"
    ip link add "$HOST_IF" address "$HOST_MAC" type veth peer name "$DEV_IF"
    ip link set "$DEV_IF" netns "$NS"
    ip addr add "$NET.1/24" dev "$HOST_IF"
    ip link set "$HOST_IF" up
    ip netns exec "$NS" sh -c "ip link set lo up; ip link set $DEV_IF up; ip addr add $NET.2/24 dev $DEV_IF"
    ;;
  *) echo "usage: $0 up|down" >&2; exit 2 ;;
esac
