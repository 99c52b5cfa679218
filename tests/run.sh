#!/usr/bin/env bash
# Builds the solution, then runs the tests inside a private network namespace: loopback, and one veth
# pair with a route for 255.255.255.255, so the printer discovery broadcast reaches only the stand-in.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build Program.sln -nologo -clp:ErrorsOnly
exec unshare -n bash -c '
  set -e
  ip link set lo up
  ip link add veth0 type veth peer name veth1
  ip addr add 10.77.0.1/24 dev veth0
  ip link set veth0 up
  ip link set veth1 up
  ip route add 255.255.255.255 dev veth0
  dotnet test --no-build Program.sln "$@"
' bash "$@"
