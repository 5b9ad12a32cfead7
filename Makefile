# make test: builds the program, the stand-ins in stubs/ and the tests, then runs the tests, with
# Mono's registry kept in tests/bin.
# make run: builds them, then starts the portal stand-in on its sample data and the program, and
# stops the stand-in when the program closes.
OUT = src/bin/Debug/net48
RUNENV = DOTNET_CLI_UI_LANGUAGE=en LANG=ja_JP.UTF-8 MONO_IOMAP=all \
	LD_PRELOAD=$(CURDIR)/stubs/bin/libkernel32ini.so LD_LIBRARY_PATH=$(CURDIR)/stubs/bin

build:
	mkdir -p stubs/bin
	gcc -shared -fPIC -O2 -o stubs/bin/libkernel32ini.so stubs/kernel32ini.c
	gcc -shared -fPIC -O2 -o stubs/bin/libLicitManCrypto.so stubs/LicitManCrypto.c
	dotnet build tests

test: build
	$(RUNENV) MONO_REGISTRY_PATH=$(CURDIR)/tests/bin/registry xvfb-run -a dotnet test tests --no-build

run: build
	mono stubs/Portal/bin/Debug/net48/Portal.exe stubs/portal-data.xml & portal=$$!; \
	(cd $(OUT) && $(RUNENV) mono CoLISTools.exe); kill $$portal

.PHONY: build test run
