#!/usr/bin/env bash
# The test Active Directory domain (CORP.EXAMPLE, DC=corp,DC=example): Debian's Samba AD DC on 127.0.0.1.
# Installs samba when missing, provisions the domain once into $SAMBA_AD_DIR (default /var/lib/quatalia-ad),
# sets the password and lockout policy the fixtures read, adds the OUs, groups and users they use, starts
# samba's LDAP server and waits until it answers. Idempotent: run it as often as you like.
# `bash scripts/samba-ad.sh stop` stops it.
set -u
DIR=${SAMBA_AD_DIR:-/var/lib/quatalia-ad}
CONF="$DIR/etc/smb.conf"
REALM=CORP.EXAMPLE
BASE="DC=corp,DC=example"
ADMIN_PASSWORD='Quatalia.Admin1'
# The service account and test users; tests/App.config holds the same values.
SERVICE_USER=test.admin
SERVICE_PASSWORD='Quatalia.Test1'
USER_PASSWORD='Password1'

if [ "${1:-}" = stop ]; then
  [ -f "$DIR/run/samba.pid" ] && kill "$(cat "$DIR/run/samba.pid")" 2>/dev/null
  exit 0
fi

# One run at a time (several test runs may start together).
exec 9>"$DIR.setup.lock"
flock 9

if ! command -v samba >/dev/null || ! command -v ldbsearch >/dev/null; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq samba ldb-tools >/dev/null || exit 1
fi

if [ ! -f "$DIR/private/sam.ldb" ]; then
  rm -rf "$DIR" && mkdir -p "$DIR"
  samba-tool domain provision --targetdir="$DIR" --realm=$REALM --domain=CORP --server-role=dc \
    --dns-backend=NONE --use-rfc2307 --adminpass="$ADMIN_PASSWORD" --host-ip=127.0.0.1 \
    --option="interfaces = lo" --option="bind interfaces only = yes" \
    --option="server services = ldap" >"$DIR.provision.log" 2>&1 \
    || { cat "$DIR.provision.log"; exit 1; }
fi

# Mono binds simply over plain LDAP, which a DC refuses unless told otherwise.
if ! grep -q "ldap server require strong auth = no" "$CONF"; then
  sed -i 's/^\[global\]$/[global]\n\tldap server require strong auth = no/' "$CONF"
  [ -f "$DIR/run/samba.pid" ] && kill "$(cat "$DIR/run/samba.pid")" 2>/dev/null && sleep 2
fi
st() { samba-tool "$@" --configfile="$CONF"; }
LDB="$DIR/private/sam.ldb"
# Password and lockout policy (DomainPolicyTests): complex, 6 characters, history 5, no ages, lockout 20 / 30 min.
st domain passwordsettings set --complexity=on --history-length=5 --min-pwd-length=6 --min-pwd-age=0 \
  --max-pwd-age=0 --account-lockout-threshold=20 --account-lockout-duration=30 --reset-account-lockout-after=30 >/dev/null

ou() { ldbsearch -H "$LDB" -b "$1" -s base dn >/dev/null 2>&1 || st ou create "$1" >/dev/null; }
group() { st group show "$1" >/dev/null 2>&1 || st group add "$1" --groupou="$2" >/dev/null; }
# user LOGIN GIVEN SN OU [extra samba-tool options]
user() {
  local login=$1 given=$2 sn=$3 where=$4; shift 4
  st user show "$login" >/dev/null 2>&1 || st user create "$login" "$USER_PASSWORD" --given-name="$given" \
    --surname="$sn" --userou="$where" --use-username-as-cn "$@" >/dev/null
}
modify() { printf '%s\n' "$@" | ldbmodify -H "$LDB" >/dev/null 2>&1; }

ou "OU=Quatalia Users,$BASE"
ou "OU=Previous Employees,OU=Quatalia Users,$BASE"
ou "OU=Groups,$BASE"
ou "OU=OUs,$BASE"
ou "OU=Created,OU=OUs,$BASE"

st user show $SERVICE_USER >/dev/null 2>&1 || st user create $SERVICE_USER "$SERVICE_PASSWORD" >/dev/null
st group addmembers "Domain Admins" $SERVICE_USER >/dev/null 2>&1

user Liberty.CaseDirector Liberty CaseDirector "OU=Quatalia Users" --mail-address=Liberty.CaseDirector@mail.example
user TestAuth.NUnit TestAuth NUnit "OU=Quatalia Users"
user Jane.Sample Jane Sample "OU=Quatalia Users" --mail-address=Jane.Sample@mail.example --telephone-number=555-555-0100 \
  --job-title=Analyst --department=Finance --company=Quatalia
user Tom.Malone Tom Malone "OU=Previous Employees,OU=Quatalia Users"
# The DirectoryJobs example locks TestAuth.NUnit out and unlocks it; a race in the unlock leaves it locked.
st user unlock TestAuth.NUnit >/dev/null 2>&1
modify "dn: CN=Jane.Sample,OU=Quatalia Users,$BASE" "changetype: modify" "replace: employeeID" "employeeID: R00000001" \
  "-" "replace: displayName" "displayName: Jane Sample"

group Liberty.CaseDirectors "OU=Groups"
group hID.Managers "OU=Groups"
st group addmembers Liberty.CaseDirectors Liberty.CaseDirector >/dev/null 2>&1
st group addmembers hID.Managers Jane.Sample,Tom.Malone >/dev/null 2>&1

# A simple bind as the service account, as Mono's DirectoryEntry binds.
answers() { ldbsearch -H ldap://127.0.0.1 --simple-bind-dn="$SERVICE_USER@corp.example" --password="$SERVICE_PASSWORD" \
  -b "$BASE" -s base dn >/dev/null 2>&1; }
if ! answers; then
  mkdir -p "$DIR/run"
  # The daemon must not keep the lock (fd 9) or this script's output open.
  samba -s "$CONF" -D --option="pid directory = $DIR/run" 9>&- </dev/null >/dev/null 2>&1 || exit 1
  for i in $(seq 1 60); do
    answers && break
    sleep 1
  done
fi
answers || { echo "samba-ad: LDAP on 127.0.0.1 does not answer"; exit 1; }
echo "samba-ad: $REALM answers on ldap://127.0.0.1"
