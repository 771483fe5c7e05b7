#!/usr/bin/env bash
# Prepares this machine for GridPrinterLib (run as root): Mono and libgdiplus to run
# Windows Forms, Xvfb for a display, and the printer's stand-in: CUPS with a cups-pdf
# queue "PDF" as the default printer. Printed jobs land as PDF files in ~/PDF.
set -euo pipefail

need=()
for p in mono-devel libgdiplus xvfb xauth cups printer-driver-cups-pdf; do
	dpkg-query -W -f='${Status}' "$p" 2>/dev/null | grep -q "ok installed" || need+=("$p")
done
if [ ${#need[@]} -gt 0 ]; then
	apt-get update
	DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends "${need[@]}"
fi

lpstat -r 2>/dev/null | grep -q "is running" || cupsd
for i in $(seq 30); do lpstat -r 2>/dev/null | grep -q "is running" && break; sleep 1; done
lpstat -p PDF >/dev/null 2>&1 || lpadmin -p PDF -v cups-pdf:/ -E -P /usr/share/ppd/cups-pdf/CUPS-PDF_noopt.ppd
lpadmin -d PDF
