#!/usr/bin/env bash
# Stand-in for Active Directory: a Samba AD domain controller (Debian's samba-ad-dc) for the test domain ADOM.TEST
# on 127.0.0.1, provisioned into a folder of its own, with the users and the password policy that the jobs read.
# Usage: stubs/directory.sh start DIR | stop DIR
set -eu
CMD=$1 DIR=$2
PASS='Adm1n!Pass'
A="-s $DIR/etc/smb.conf -H ldap://127.0.0.1 -U Administrator --password=$PASS"

if [ "$CMD" = stop ]; then
  [ -f "$DIR/samba.pid" ] && kill "$(cat "$DIR/samba.pid")" 2>/dev/null || true
  for i in $(seq 1 20); do pgrep -f "samba -s $DIR/" >/dev/null || break; sleep 0.5; done
  exit 0
fi

grep -q 'adom.test' /etc/hosts || echo '127.0.0.1 adom.test' >> /etc/hosts
if [ ! -f "$DIR/etc/smb.conf" ]; then
  mkdir -p "$DIR"
  samba-tool domain provision --realm=ADOM.TEST --domain=ADOM --server-role=dc --dns-backend=NONE \
    --adminpass="$PASS" --targetdir="$DIR" --host-name=dc1 >"$DIR/provision.log"
  mkdir -p "$DIR/run" "$DIR/ncalrpc" "$DIR/log"
  sed -i "/^\[global\]/a\\
\tserver services = ldap, cldap, kdc\\
\tldap server require strong auth = no\\
\tinterfaces = lo\\
\tbind interfaces only = yes\\
\tpid directory = $DIR/run\\
\tncalrpc dir = $DIR/ncalrpc\\
\tlog file = $DIR/log/log.%m" "$DIR/etc/smb.conf"
  FRESH=1
fi

samba -s "$DIR/etc/smb.conf" -i >"$DIR/samba.log" 2>&1 &
echo $! >"$DIR/samba.pid"
for i in $(seq 1 30); do (echo >/dev/tcp/127.0.0.1/389) 2>/dev/null && break; sleep 1; done

if [ "${FRESH:-}" ]; then
  samba-tool forest directory_service dsheuristics 0000002 $A >/dev/null
  samba-tool dsacl set $A --objectdn='DC=adom,DC=test' --sddl='(A;CI;RPLCLORC;;;AN)' >/dev/null
  samba-tool domain passwordsettings set --max-pwd-age=42 --min-pwd-length=8 --history-length=5 \
    --account-lockout-threshold=5 --account-lockout-duration=30 --reset-account-lockout-after=30 $A >/dev/null
  # alice: password set now (expires in 42 days), account expires in 10 days, has a logon script
  samba-tool user create alice 'Al1ce!Pass' --script-path=logon.bat $A >/dev/null
  samba-tool user setexpiry alice --days=10 $A >/dev/null
  # bob: password never expires; carol: must change her password at next logon and is disabled
  samba-tool user create bob 'B0b!Passw' $A >/dev/null
  samba-tool user setexpiry bob --noexpiry $A >/dev/null
  samba-tool user create carol 'C4rol!Pass' --must-change-at-next-login $A >/dev/null
  samba-tool user disable carol $A >/dev/null
fi
