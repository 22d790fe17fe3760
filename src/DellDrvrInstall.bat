@echo off
cd /d "%~dp0DPInst\32Bit"
if defined ProgramFiles(x86) cd /d "%~dp0DPInst\64Bit"
