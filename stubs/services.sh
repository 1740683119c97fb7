#!/usr/bin/env bash
# Local stand-ins for the game's servers, on 127.0.0.1 only:
#   4566 moto_server (DynamoDB + S3; tables and buckets from stubs/schema.json, created if missing),
#   8701 the audio folder (stubs/audio-server), 8702 receipt verify (always refuses), 8703 push server (logs to .run/push-requests.log).
# Usage: eval "$(bash stubs/services.sh start)"   ...   bash stubs/services.sh stop
set -euo pipefail
stubs="$(cd "$(dirname "$0")" && pwd)"
run="$(dirname "$stubs")/.run"
mkdir -p "$run" "$stubs/audio-server"

launch() { # name, command...
  local name=$1; shift
  if [ -f "$run/$name.pid" ] && kill -0 "$(cat "$run/$name.pid")" 2>/dev/null; then return; fi
  nohup "$@" >"$run/$name.log" 2>&1 &
  echo $! >"$run/$name.pid"
}

wait_port() { # port
  for _ in $(seq 100); do
    (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return
    sleep 0.1
  done
  echo "services.sh: nothing answers on port $1 (see $run/*.log)" >&2
  exit 1
}

case "${1:-}" in
start)
  launch moto moto_server -H 127.0.0.1 -p 4566
  launch audio python3 -m http.server 8701 --bind 127.0.0.1 --directory "$stubs/audio-server"
  launch verify python3 "$stubs/receipt_verify.py" 8702
  launch push python3 "$stubs/push_server.py" 8703 "$run/push-requests.log"
  for port in 4566 8701 8702 8703; do wait_port $port; done
  AWS_ENDPOINT_URL=http://127.0.0.1:4566 AWS_ACCESS_KEY_ID=test AWS_SECRET_ACCESS_KEY=test AWS_DEFAULT_REGION=us-east-1 \
  python3 - "$stubs/schema.json" <<'PY'
import json, sys, boto3
schema = json.load(open(sys.argv[1]))
db, s3 = boto3.client("dynamodb"), boto3.client("s3")
have = db.list_tables()["TableNames"]
for table in schema["tables"]:
    if table["TableName"] not in have:
        db.create_table(BillingMode="PAY_PER_REQUEST", **table)
buckets = [b["Name"] for b in s3.list_buckets()["Buckets"]]
for bucket in schema["buckets"]:
    if bucket not in buckets:
        s3.create_bucket(Bucket=bucket)
PY
  echo "export AWS_ENDPOINT_URL=http://127.0.0.1:4566 AWS_ACCESS_KEY_ID=test AWS_SECRET_ACCESS_KEY=test AWS_REGION=us-east-1"
  echo "export UNITY_HOST_MAP=audio-server.example=127.0.0.1:8701,iap-verify.example=127.0.0.1:8702,push.puzzlegame.example=127.0.0.1:8703"
  echo "export PUSH_LOG=$run/push-requests.log"
  ;;
stop)
  for name in moto audio verify push; do
    if [ -f "$run/$name.pid" ]; then
      kill "$(cat "$run/$name.pid")" 2>/dev/null || true
      rm -f "$run/$name.pid"
    fi
  done
  ;;
*)
  echo "usage: $0 start|stop" >&2
  exit 2
  ;;
esac
