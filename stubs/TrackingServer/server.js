// Stand-in for the game's tracking server (not rebuilt): a Socket.IO 2 server on 127.0.0.1 that
// prints every event a client emits, with its fields, one line each. A JSON line typed on standard
// input is pushed to every client as an "event" message (the news popups).
//   node server.js [port]     (or TRACKING_PORT; default 3000)
const port = Number(process.argv[2] || process.env.TRACKING_PORT || 3000);
const server = require('http').createServer();
// Clients stay on long polling: the game's Socket.IO client holds what it emits while it upgrades
// to a websocket, at times for longer than a session's first screens.
const io = require('socket.io')(server, { serveClient: false, allowUpgrades: false });
const readline = require('readline');

io.on('connection', (socket) => {
  console.log('connect ' + socket.id);
  socket.use((packet, next) => {
    const [name, ...args] = packet;
    const fields = args.map((a) => {
      try { return JSON.stringify(typeof a === 'string' ? JSON.parse(a) : a); } catch (e) { return String(a); }
    });
    console.log('event ' + name + ' ' + fields.join(' '));
    next();
  });
  socket.on('disconnect', () => console.log('disconnect ' + socket.id));
});

readline.createInterface({ input: process.stdin }).on('line', (line) => {
  if (line.trim()) io.emit('event', line.trim());
});
server.listen(port, '127.0.0.1', () => console.log('tracking server on 127.0.0.1:' + port));
