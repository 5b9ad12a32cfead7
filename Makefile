# make test: builds the program, the stand-ins in stubs/ and the tests, then runs the tests.
# make run: builds them, then starts the program.
OUT = src/bin/Debug/net48
TESTOUT = tests/bin/Debug/net48
RUNENV = DOTNET_CLI_UI_LANGUAGE=en LANG=ja_JP.UTF-8 MONO_IOMAP=all LD_PRELOAD=$(CURDIR)/stubs/bin/libkernel32ini.so

build:
	mkdir -p stubs/bin
	gcc -shared -fPIC -O2 -o stubs/bin/libkernel32ini.so stubs/kernel32ini.c
	gcc -shared -fPIC -O2 -o stubs/bin/libLicitManCrypto.so stubs/LicitManCrypto.c
	dotnet build tests
	cp stubs/bin/libLicitManCrypto.so $(OUT)/
	cp stubs/bin/libLicitManCrypto.so $(TESTOUT)/

test: build
	$(RUNENV) xvfb-run -a dotnet test tests --no-build

run: build
	cd $(OUT) && $(RUNENV) mono CoLISTools.exe

.PHONY: build test run
