#!/usr/bin/env bash
# Builds, starts the stand-ins in stubs/ with keys, secrets and settings made for this run, runs
# every test against them (the deploy included), checks the deployed app, and stops them.
set -euo pipefail
cd "$(dirname "$0")"
run=$(mktemp -d)
trap 'pkill -f "$run/" || true; rm -rf "$run"' EXIT
dotnet build
dotnet dev-certs https

# One certificate for both stand-ins, trusted only by this run's processes.
openssl req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=localhost \
    -addext subjectAltName=DNS:localhost,DNS:secretmanager.localhost \
    -keyout "$run/key.pem" -out "$run/cert.pem" 2>/dev/null
export SSL_CERT_FILE=$run/cert.pem

# Secret Manager: a service account of this run, its project and secrets.
openssl genrsa -out "$run/account.pem" 2048 2>/dev/null
/usr/bin/python3 -c 'import json, sys; json.dump({"type": "service_account", "project_id": "test-project",
    "private_key_id": "1", "private_key": open(sys.argv[1]).read(), "client_email": "tests@test-project.localhost",
    "client_id": "1", "token_uri": "https://oauth2.localhost/token", "universe_domain": "localhost"},
    open(sys.argv[2], "w"))' "$run/account.pem" "$run/credentials.json"
export GOOGLE_APPLICATION_CREDENTIALS=$run/credentials.json GOOGLE_CLOUD_UNIVERSE_DOMAIN=localhost
secrets=$run/secrets/test-project
mkdir -p "$secrets/nested" "$secrets/flat"
echo '{"Db": {"Host": "db.local", "Ports": [5432, 5433]}}' > "$secrets/nested/1"
echo '{"ApiKey": "old"}' > "$secrets/flat/1"
echo '{"ApiKey": "new"}' > "$secrets/flat/2"

# Deploy: the user secrets of this run, and the FTP host that runs the app from $run/localhost.
export APPDATA=$run/appdata
mkdir -p "$APPDATA/Microsoft/UserSecrets/ApiCore.Deploy.UploadToWeb" "$run/ftp"
echo '{"Host": "localhost", "Username": "deploy", "Password": "deploy-password", "PublicHost": "localhost"}' \
    > "$APPDATA/Microsoft/UserSecrets/ApiCore.Deploy.UploadToWeb/secrets.json"

# secretmanager.localhost is 127.0.0.1 only in this mount namespace.
echo '127.0.0.1 localhost secretmanager.localhost' > "$run/hosts"
unshare -m bash -euo pipefail -c '
    run=$1
    mount --bind "$run/hosts" /etc/hosts
    dotnet stubs/SecretManager/bin/Debug/net10.0/SecretManager.dll --SecretsDir "$run/secrets" \
        --Kestrel:Endpoints:Tls:Url=https://127.0.0.1:443 \
        --Kestrel:Endpoints:Tls:Certificate:Path="$run/cert.pem" \
        --Kestrel:Endpoints:Tls:Certificate:KeyPath="$run/key.pem" > "$run/secretmanager.log" 2>&1 &
    stubs/FtpHost/ftphost.py "$run/cert.pem" "$run/key.pem" "$run/ftp" "$run/localhost" deploy deploy-password \
        dotnet "$run/localhost/ApiCore.Web.dll" > "$run/ftphost.log" 2>&1 &
    until (: > /dev/tcp/127.0.0.1/443) 2>/dev/null && (: > /dev/tcp/127.0.0.1/21) 2>/dev/null; do sleep 0.2; done
    dotnet test --no-build
    curl -fsSk https://localhost:5002/DeploymentInfo
' _ "$run"
