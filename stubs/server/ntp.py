# Stands in for an NTP server: answers each SNTP request on 127.0.0.1 (port: the first argument) with this machine's clock.
import socket, struct, sys, time

server = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
server.bind(("127.0.0.1", int(sys.argv[1])))
print(f"[ntp] listening on 127.0.0.1:{sys.argv[1]}", flush=True)
while True:
    request, client = server.recvfrom(48)
    now = time.time()
    seconds = now + 2208988800  # since 1900
    # Leap indicator 0, version 3, mode 4 (server), stratum 1; the transmit timestamp (seconds, 2^-32 fractions) at byte 40.
    server.sendto(struct.pack("!BB38xII", 0x1C, 1, int(seconds), int(seconds % 1 * 2**32)), client)
    print(f"[ntp] answered {client[0]}:{client[1]}: {time.strftime('%Y-%m-%d %H:%M:%S', time.gmtime(now))} UTC ({seconds:.3f} s since 1900)", flush=True)
