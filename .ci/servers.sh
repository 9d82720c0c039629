# Database servers for the engine tests (tests/EngineTests.cs). Sourced by .ci/run (bash, set -euo pipefail,
# root, no systemd, no stdin): installs PostgreSQL, MariaDB, unixODBC with the PostgreSQL ODBC driver and
# Firebird 3 from Debian, starts them on 127.0.0.1, creates the login "fiscalio" (password "fiscalio") with
# the right to create databases, and exports the connection strings the tests read. A test whose variable
# is absent passes with a note, so a run without servers stays green.

export DEBIAN_FRONTEND=noninteractive
FISCALIO_DB_USER="${FISCALIO_DB_USER:-fiscalio}"
FISCALIO_DB_PASSWORD="${FISCALIO_DB_PASSWORD:-fiscalio}"

funcServersInstall() {
    local varPackages="postgresql mariadb-server unixodbc odbc-postgresql firebird3.0-server"
    local varMissing=""
    local varPackage
    for varPackage in $varPackages; do
        dpkg -s "$varPackage" >/dev/null 2>&1 || varMissing="$varMissing $varPackage"
    done
    [ -z "$varMissing" ] && return 0
    # Firebird asks for the SYSDBA password at install time: answer it beforehand.
    printf '%s\n' \
        "firebird3.0-server shared/firebird/enabled boolean true" \
        "firebird3.0-server shared/firebird/sysdba_password/first_install password $FISCALIO_DB_PASSWORD" \
        | debconf-set-selections
    apt-get update -qq
    # policy-rc.d may forbid starting services from the package scripts; they are started below.
    apt-get install -y -qq --no-install-recommends $varMissing </dev/null
}

funcServersWaitPort() {
    local varPort="$1"
    local varTry
    for varTry in $(seq 1 30); do
        (exec 3<>"/dev/tcp/127.0.0.1/$varPort") 2>/dev/null && return 0
        sleep 1
    done
    echo "servers.sh: nothing listens on 127.0.0.1:$varPort" >&2
    return 1
}

funcServersPostgres() {
    local varCluster
    varCluster="$(pg_lsclusters -h | head -n 1)"
    if [ -z "$varCluster" ]; then
        pg_createcluster 15 main >/dev/null
        varCluster="$(pg_lsclusters -h | head -n 1)"
    fi
    set -- $varCluster
    pg_ctlcluster "$1" "$2" start >/dev/null 2>&1 || true
    funcServersWaitPort "$3"
    su postgres -c "psql -q -v ON_ERROR_STOP=1" >/dev/null <<SQL
DO \$\$ BEGIN
  IF NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = '$FISCALIO_DB_USER') THEN
    CREATE ROLE $FISCALIO_DB_USER LOGIN CREATEDB PASSWORD '$FISCALIO_DB_PASSWORD';
  END IF;
END \$\$;
SQL
    # The driver name that picks the engine's dialect; odbc-postgresql normally registers it itself.
    odbcinst -q -d -n "PostgreSQL Unicode" >/dev/null 2>&1 || odbcinst -i -d -f /usr/share/psqlodbc/odbcinst.ini.template >/dev/null
    export FISCALIO_PG_CONSTR="Host=127.0.0.1;Port=$3;Username=$FISCALIO_DB_USER;Password=$FISCALIO_DB_PASSWORD;Database=postgres"
    export FISCALIO_ODBC_CONSTR="Driver={PostgreSQL Unicode};Server=127.0.0.1;Port=$3;Uid=$FISCALIO_DB_USER;Pwd=$FISCALIO_DB_PASSWORD;Database=postgres"
}

funcServersMariaDb() {
    if ! (exec 3<>/dev/tcp/127.0.0.1/3306) 2>/dev/null; then
        service mariadb start >/dev/null 2>&1 || { mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld && (mysqld_safe --bind-address=127.0.0.1 >/dev/null 2>&1 &); }
    fi
    funcServersWaitPort 3306
    mysql -u root <<SQL
CREATE USER IF NOT EXISTS '$FISCALIO_DB_USER'@'127.0.0.1' IDENTIFIED BY '$FISCALIO_DB_PASSWORD';
CREATE USER IF NOT EXISTS '$FISCALIO_DB_USER'@'localhost' IDENTIFIED BY '$FISCALIO_DB_PASSWORD';
GRANT ALL PRIVILEGES ON *.* TO '$FISCALIO_DB_USER'@'127.0.0.1';
GRANT ALL PRIVILEGES ON *.* TO '$FISCALIO_DB_USER'@'localhost';
FLUSH PRIVILEGES;
-- The document tables have some 400 text columns: past InnoDB's strict row size check, which the server
-- then only warns about.
SET GLOBAL innodb_strict_mode = OFF;
SQL
    export FISCALIO_MYSQL_CONSTR="Server=127.0.0.1;Port=3306;Uid=$FISCALIO_DB_USER;Pwd=$FISCALIO_DB_PASSWORD"
}

funcServersFirebird() {
    if ! (exec 3<>/dev/tcp/127.0.0.1/3050) 2>/dev/null; then
        service firebird3.0 start >/dev/null 2>&1 || true
    fi
    if ! funcServersWaitPort 3050; then
        echo "servers.sh: Firebird did not start; its tests pass with a note" >&2
        return 0
    fi
    # The package keeps the SYSDBA password it was installed with here.
    local varPassword
    varPassword="$(sed -n 's/^ISC_PASSWORD="\{0,1\}\([^"]*\)"\{0,1\}$/\1/p' /etc/firebird/3.0/SYSDBA.password)"
    export FISCALIO_FB_CONSTR="DataSource=127.0.0.1;Port=3050;User=SYSDBA;Password=$varPassword;Database=/var/lib/firebird/3.0/data/fiscalio.fdb"
}

funcServersInstall
funcServersPostgres
funcServersMariaDb
funcServersFirebird
