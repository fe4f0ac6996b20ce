#!/bin/sh
# Starts the stand-in for the provider's service (stubs/rpcserver/rpcserver.py) in the background
# on 127.0.0.1:$RPC_PORT (default 11190). It indexes the news server at 127.0.0.1:$NNTP_PORT
# (default 11119, as scripts/newsserver.sh starts it), so start that first.
# The program finds the service through its server mappings: the lines "searchserver=127.0.0.1:11190"
# (and chatserver, editserver, uploadserver, pixserver, updateserver) in servermappings.txt of its
# configuration folder; the tests set them from RPC_PORT. With NNTPAPP_CFGPATH set (the program's
# configuration folder) this script writes that file there, with the news server's line
# "newsserver=127.0.0.1:$NNTP_PORT" (the program's default for its settings NntpServer and NntpPort).
# Accounts (login:password[:admin]) come from RPC_ACCOUNTS, separated by spaces; the defaults hold
# usertester and the admin useradmin, which the account wizard signs in (it puts "user" before a name).
# The release manager's password comes from RPC_RELEASE_PASSWORD (default releasepw).
#   scripts/rpcserver.sh          start (waits until it answers), prints its pid file
#   scripts/rpcserver.sh stop     stops the one started here
set -e
here=$(cd "$(dirname "$0")/.." && pwd)
port=${RPC_PORT:-11190}
pidfile=${RPC_PIDFILE:-/tmp/nntpapp-rpcserver.$port.pid}
logfile=${RPC_LOG:-/tmp/nntpapp-rpcserver.$port.log}

if [ "$1" = stop ]; then
	[ -f "$pidfile" ] && kill "$(cat "$pidfile")" 2>/dev/null || true
	rm -f "$pidfile"
	exit 0
fi

set -- --host 127.0.0.1 --port "$port" --nntp "127.0.0.1:${NNTP_PORT:-11119}" --release-password "${RPC_RELEASE_PASSWORD:-releasepw}"
for a in ${RPC_ACCOUNTS:-usertester:secret useradmin:adminpw:admin}; do
	set -- "$@" --account "$a"
done
if [ -n "${NNTPAPP_CFGPATH:-}" ]; then
	mkdir -p "$NNTPAPP_CFGPATH"
	for key in searchserver chatserver editserver uploadserver pixserver updateserver; do
		printf '%s=127.0.0.1:%s\r\n' "$key" "$port"
	done >"$NNTPAPP_CFGPATH/servermappings.txt"
	printf 'newsserver=127.0.0.1:%s\r\n' "${NNTP_PORT:-11119}" >>"$NNTPAPP_CFGPATH/servermappings.txt"
fi
nohup python3 "$here/stubs/rpcserver/rpcserver.py" "$@" >"$logfile" 2>&1 &
echo $! >"$pidfile"

# Waits up to 30 s for the port to accept connections.
i=0
while [ $i -lt 60 ]; do
	if python3 -c "import socket,sys; socket.create_connection(('127.0.0.1', $port), 1)" 2>/dev/null; then
		echo "rpcserver on 127.0.0.1:$port (pid $(cat "$pidfile"), log $logfile)"
		exit 0
	fi
	if ! kill -0 "$(cat "$pidfile")" 2>/dev/null; then
		cat "$logfile" >&2
		exit 1
	fi
	sleep 0.5
	i=$((i + 1))
done
echo "rpcserver did not start, see $logfile" >&2
exit 1
