#!/usr/bin/env bash
# Starts the lending back-end stand-in on :5080 and the loan application UI on :5000.
set -e
cd "$(dirname "$0")"
dotnet run --project stubs/LmsApi &
api=$!
trap 'kill $api 2>/dev/null' EXIT
dotnet run --project src --urls http://localhost:5000
