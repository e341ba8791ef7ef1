#!/usr/bin/env bash
# Stand-in for the company's mail server: Python's smtpd debugging server (Debian's python3) on 127.0.0.1:25 prints
# every mail it receives, e.g. the Download-and-Run result mails (SettingsManager.DonwloadAndRun.Email.SmtpServer = 127.0.0.1).
# Usage: bash stubs/mailserver.sh [ADDRESS:PORT, default 127.0.0.1:25] > mails.txt &
exec python3 -W ignore -u -m smtpd -n -c DebuggingServer "${1:-127.0.0.1:25}"
