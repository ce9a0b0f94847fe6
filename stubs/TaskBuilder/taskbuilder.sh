#!/bin/sh
# STAND-IN for the AutoMate Task Builder, an outside program: it records the arguments it is started
# with, one a line, in "Task Builder arguments.txt" beside the agent properties file (the third).
printf '%s\n' "$@" > "$(dirname "$3")/Task Builder arguments.txt"
