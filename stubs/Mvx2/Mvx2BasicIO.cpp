// Stand-in for the Mvx2BasicIO native runtime (libMvx2BasicIO), which can't be had here: MVX file reading,
// writing and inspection in the stand-in's own plain-text MVX format.
#include <netdb.h>
#include <poll.h>
#include <sys/socket.h>
#include <unistd.h>
#include <fstream>
#include <sstream>
#include "Mvx2.h"

// ### The stand-in's MVX format ###
// MVX2 <fps>
// frame
// <LAYER> [purpose <guid>] <value> ...

static bool parseGuid(const std::string& s, Guid& g) {
    static const char* pattern = "xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx";
    if (s.size() != 36) return false;
    std::string hex;
    for (size_t i = 0; i < s.size(); i++) {
        if (pattern[i] == '-' ? s[i] != '-' : !isxdigit((unsigned char)s[i])) return false;
        if (s[i] != '-') hex += s[i];
    }
    for (int i = 0; i < 16; i++) g.b[i] = std::stoi(hex.substr(2 * i, 2), nullptr, 16);
    return true;
}

static std::string guidText(const Guid& g) {
    char text[37], *p = text;
    for (int i = 0; i < 16; i++) p += sprintf(p, (i == 4 || i == 6 || i == 8 || i == 10) ? "-%02x" : "%02x", g.b[i]);
    return text;
}

static bool parseValue(int kind, const std::string& token, std::vector<uint8_t>& data) {
    const char* s = token.c_str();
    char* end;
    if (floatLayer(kind)) {
        float v = strtof(s, &end);
        if (*end) return false;
        data.insert(data.end(), (uint8_t*)&v, (uint8_t*)&v + sizeof v);
        return true;
    }
    unsigned long v = strtoul(s, &end, 10);
    if (!isdigit((unsigned char)s[0]) || *end) return false;
    if (kind != VERTEX_INDICES) {
        data.push_back(v);
        return v <= 255;
    }
    uint32_t index = v;
    data.insert(data.end(), (uint8_t*)&index, (uint8_t*)&index + sizeof index);
    return v <= UINT32_MAX;
}

static bool parseMvx(std::istream& in, std::vector<Ref<Frame>>& frames, float& fps) {
    std::string line, word, end;
    if (!std::getline(in, line)) return false;
    std::istringstream header(line);
    if (!(header >> word >> fps) || word != "MVX2" || header >> end) return false;
    Frame* frame = nullptr;
    while (std::getline(in, line)) {
        std::istringstream words(line);
        std::vector<std::string> tokens;
        while (words >> word) tokens.push_back(word);
        if (tokens.empty()) continue;
        if (tokens[0] == "frame" && tokens.size() == 1) {
            frames.emplace_back(frame = new Frame, false);
            continue;
        }
        int kind = -1;
        for (int k = 0; k < LAYER_KINDS; k++) if (tokens[0] == layerNames[k]) kind = k;
        if (!frame || kind < 0) return false;
        Layer layer{kind};
        size_t t = 1;
        if (tokens.size() > 2 && tokens[1] == "purpose") {
            if (!parseGuid(tokens[2], layer.purpose)) return false;
            t = 3;
        }
        for (; t < tokens.size(); t++) if (!parseValue(kind, tokens[t], layer.data)) return false;
        frame->layers.push_back(layer);
    }
    return true;
}

static bool readMvxFile(const std::string& path, std::vector<Ref<Frame>>& frames, float& fps) {
    std::ifstream in(path);
    if (in && parseMvx(in, frames, fps)) return true;
    frames.clear();
    mvxLog("not a valid MVX file: " + path);
    return false;
}

static std::string headerText(float fps) {
    char text[48];
    snprintf(text, sizeof text, "MVX2 %.9g\n", fps);
    return text;
}

static std::string frameText(const Frame& f) {
    std::ostringstream out;
    out << "frame\n";
    char value[32];
    for (auto& l : f.layers) {
        out << layerNames[l.kind];
        if (!l.purpose.nil()) out << " purpose " << guidText(l.purpose);
        for (size_t i = 0; i < l.data.size(); i += floatLayer(l.kind) || l.kind == VERTEX_INDICES ? 4 : 1) {
            float f;
            uint32_t u;
            if (floatLayer(l.kind)) snprintf(value, sizeof value, "%.9g", (memcpy(&f, &l.data[i], 4), f));
            else if (l.kind == VERTEX_INDICES) snprintf(value, sizeof value, "%u", (memcpy(&u, &l.data[i], 4), u));
            else snprintf(value, sizeof value, "%u", l.data[i]);
            out << ' ' << value;
        }
        out << '\n';
    }
    return out.str();
}

// ### File reader ###

struct FileReaderNode : Source {
    std::string path;
    bool open() override {
        frames.clear();
        return readMvxFile(path, frames, fps);
    }
};

EXPORT void* Mvx2BasicIO_Mvx2FileReaderGraphNode_Create(const char* path) {
    FileReaderNode* n = new FileReaderNode;
    n->path = str(path);
    return n;
}

EXPORT void Mvx2BasicIO_Mvx2FileReaderGraphNode_SetFilePath(void* h, const char* path) {
    if (FileReaderNode* n = as<FileReaderNode>(h)) n->path = str(path);
}

// ### File writer ###

// While recording, appends each frame to its file; a new path starts a new file.
struct FileWriterNode : Node {
    std::mutex m;
    std::string path;
    bool recording = false;
    std::ofstream out;
    void write(const Frame& f, float fps) {
        if (!out.is_open()) {
            out.open(path, std::ios::trunc);
            out << headerText(fps);
        }
        out << frameText(f) << std::flush;
    }
    void setPath(const char* p) {
        std::lock_guard<std::mutex> l(m);
        out.close();
        path = str(p);
    }
    Ref<Frame> process(Ref<Frame> f) override {
        std::lock_guard<std::mutex> l(m);
        if (recording) write(*f, graph->source()->fps);
        return f;
    }
};

EXPORT void* Mvx2BasicIO_Mvx2FileWriterGraphNode_Create(const char* path, int enableRecording) {
    FileWriterNode* n = new FileWriterNode;
    n->path = str(path);
    n->recording = enableRecording;
    return n;
}

EXPORT void Mvx2BasicIO_Mvx2FileWriterGraphNode_EnableRecording(void* h, int enable) {
    if (FileWriterNode* n = as<FileWriterNode>(h)) {
        std::lock_guard<std::mutex> l(n->m);
        n->recording = enable;
    }
}

EXPORT void Mvx2BasicIO_Mvx2FileWriterGraphNode_SetFilePath(void* h, const char* path) {
    if (FileWriterNode* n = as<FileWriterNode>(h)) n->setPath(path);
}

// The same, through a queue of frames that its own thread writes.
struct AsyncFileWriterNode : FileWriterNode {
    FrameQueue queue;
    float fps = 0;
    std::thread thread;
    AsyncFileWriterNode(uint32_t bufferSize, int fullBehaviour) : queue(bufferSize, fullBehaviour), thread(&AsyncFileWriterNode::writeQueued, this) {}
    Ref<Frame> process(Ref<Frame> f) override {
        {
            std::lock_guard<std::mutex> l(m);
            if (!recording) return f;
            fps = graph->source()->fps;
        }
        std::unique_lock<std::mutex> l(queue.m);
        queue.push(l, f);
        return f;
    }
    void writeQueued() {
        std::unique_lock<std::mutex> l(queue.m);
        while (true) {
            queue.cv.wait(l, [&] { return queue.closed || !queue.q.empty(); });
            if (queue.q.empty()) return;
            Ref<Frame> f = queue.pop();
            l.unlock();
            {
                std::lock_guard<std::mutex> w(m);
                write(*f, fps);
            }
            l.lock();
        }
    }
    ~AsyncFileWriterNode() {  // writes what is queued first
        queue.close();
        thread.join();
    }
};

EXPORT void* Mvx2BasicIO_Mvx2FileAsyncWriterGraphNode_Create(const char* path, int enableRecording, uint32_t bufferSize, int fullBehaviour) {
    AsyncFileWriterNode* n = new AsyncFileWriterNode(bufferSize, fullBehaviour);
    Mvx2BasicIO_Mvx2FileWriterGraphNode_SetFilePath(n, path);
    Mvx2BasicIO_Mvx2FileWriterGraphNode_EnableRecording(n, enableRecording);
    return n;
}

EXPORT void Mvx2BasicIO_Mvx2FileAsyncWriterGraphNode_EnableRecording(void* h, int enable) { Mvx2BasicIO_Mvx2FileWriterGraphNode_EnableRecording(h, enable); }
EXPORT void Mvx2BasicIO_Mvx2FileAsyncWriterGraphNode_SetFilePath(void* h, const char* path) { Mvx2BasicIO_Mvx2FileWriterGraphNode_SetFilePath(h, path); }
EXPORT void Mvx2BasicIO_Mvx2FileAsyncWriterGraphNode_SetFullBehaviour(void* h, int fullBehaviour) {
    if (AsyncFileWriterNode* n = as<AsyncFileWriterNode>(h)) n->queue.setFullBehaviour(fullBehaviour);
}
EXPORT uint64_t Mvx2BasicIO_Mvx2FileAsyncWriterGraphNode_GetDroppedFramesCount(void* h) {
    AsyncFileWriterNode* n = as<AsyncFileWriterNode>(h);
    return n ? n->queue.droppedCount() : 0;
}
EXPORT void Mvx2BasicIO_Mvx2FileAsyncWriterGraphNode_ResetDroppedFramesCounter(void* h) {
    if (AsyncFileWriterNode* n = as<AsyncFileWriterNode>(h)) n->queue.resetDropped();
}

// ### Network ###
// Sockets are tcp://HOST:PORT. Each side sends its protocol version on the commands socket and closes on a
// peer version in its comma-separated unsupported list; each frame goes over the data socket as an MVX file
// of its own (header and frame), followed by a blank line.

static const char* PROTOCOL_VERSION = "1";

// A socket listening on an address or connected to it, or -1.
static int openSocket(const std::string& address, bool listening) {
    size_t colon = address.rfind(':');
    if (address.compare(0, 6, "tcp://") || colon == std::string::npos || colon < 6) return -1;
    addrinfo hints{}, *found;
    hints.ai_family = AF_INET;
    hints.ai_socktype = SOCK_STREAM;
    if (getaddrinfo(address.substr(6, colon - 6).c_str(), address.substr(colon + 1).c_str(), &hints, &found)) return -1;
    int fd = socket(found->ai_family, SOCK_STREAM, 0), one = 1;
    setsockopt(fd, SOL_SOCKET, SO_REUSEADDR, &one, sizeof one);
    bool ok = listening ? !bind(fd, found->ai_addr, found->ai_addrlen) && !listen(fd, 1) : !connect(fd, found->ai_addr, found->ai_addrlen);
    freeaddrinfo(found);
    if (ok) return fd;
    close(fd);
    return -1;
}

struct Connection {
    std::atomic<int> fd{-1};
    std::string buffer;
    // false on a closed connection, an error or a timeout (ms, -1 none)
    bool readLine(std::string& line, int timeout) {
        size_t end;
        while ((end = buffer.find('\n')) == std::string::npos) {
            pollfd p{fd, POLLIN, 0};
            char chunk[4096];
            ssize_t n = poll(&p, 1, timeout) > 0 ? recv(fd, chunk, sizeof chunk, 0) : -1;
            if (n <= 0) return false;
            buffer.append(chunk, n);
        }
        line = buffer.substr(0, end);
        buffer.erase(0, end + 1);
        return true;
    }
    bool send(const std::string& text) {
        for (size_t sent = 0; sent < text.size();) {
            ssize_t n = ::send(fd, text.data() + sent, text.size() - sent, MSG_NOSIGNAL);
            if (n <= 0) return false;
            sent += n;
        }
        return true;
    }
    void wake() { if (fd >= 0) shutdown(fd, SHUT_RDWR); }
    void close() {
        if (fd >= 0) ::close(fd);
        fd = -1;
        buffer.clear();
    }
};

// What the transmitter and the receiver share: their settings, their two connections and their thread.
struct NetworkLink {
    std::mutex m;
    std::string unsupported, commandsAddress, dataAddress;
    Connection commands, data;
    std::thread thread;
    void set(const char* unsupportedVersions, const char* commandsSocket, const char* dataSocket) {
        std::lock_guard<std::mutex> l(m);
        if (unsupportedVersions) unsupported = unsupportedVersions;
        if (commandsSocket) commandsAddress = commandsSocket;
        if (dataSocket) dataAddress = dataSocket;
    }
    // Sends this side's version and reads the peer's: false when it doesn't come or is unsupported.
    bool handshake(int timeout) {
        std::string peer, version;
        if (!commands.send(std::string(PROTOCOL_VERSION) + "\n") || !commands.readLine(peer, timeout)) return false;
        std::lock_guard<std::mutex> l(m);
        std::istringstream list(unsupported);
        while (std::getline(list, version, ','))
            if (version.erase(0, version.find_first_not_of(' ')).erase(version.find_last_not_of(' ') + 1) == peer) {
                mvxLog("unsupported protocol version of the peer: " + peer);
                return false;
            }
        return true;
    }
    void stop(FrameQueue& queue, std::initializer_list<Connection*> others) {
        queue.close();
        for (Connection* c : others) c->wake();
        commands.wake();
        data.wake();
        if (thread.joinable()) thread.join();
        for (Connection* c : others) c->close();
        commands.close();
        data.close();
        std::lock_guard<std::mutex> l(queue.m);
        queue.q.clear();
        queue.closed = false;
    }
};

template <class N> static void setUnsupportedVersions(void* h, const char* unsupported) {
    if (N* n = as<N>(h)) n->set(unsupported, nullptr, nullptr);
}

template <class N> static void setSockets(void* h, const char* commandsSocket, const char* dataSocket) {
    if (N* n = as<N>(h)) {
        n->stop();
        n->set(nullptr, commandsSocket, dataSocket);
        n->start();
    }
}

// Listens on both sockets and sends the frames that reach it to one receiver at a time.
struct NetworkTransmitterNode : Node, NetworkLink {
    FrameQueue queue;
    Connection commandsListener, dataListener;
    std::atomic<bool> transmitting, connected{false};
    std::atomic<float> fps{0};
    NetworkTransmitterNode(uint32_t sendBufferCapacity) : queue(sendBufferCapacity, FrameQueue::DROP_FRAMES) {}
    Ref<Frame> process(Ref<Frame> f) override {
        if (!transmitting) return f;
        fps = graph->source()->fps;
        std::unique_lock<std::mutex> l(queue.m);
        if (connected) queue.push(l, f);
        else queue.dropped++;
        return f;
    }
    void start() {
        std::lock_guard<std::mutex> l(m);
        commandsListener.fd = openSocket(commandsAddress, true);
        dataListener.fd = openSocket(dataAddress, true);
        if (commandsListener.fd < 0 || dataListener.fd < 0) mvxLog("can't listen on " + commandsAddress + " and " + dataAddress);
        else thread = std::thread(&NetworkTransmitterNode::serve, this);
    }
    void stop() { NetworkLink::stop(queue, {&commandsListener, &dataListener}); }
    void serve() {
        while (!queue.closed) {
            commands.fd = accept(commandsListener.fd, nullptr, nullptr);
            data.fd = accept(dataListener.fd, nullptr, nullptr);
            if (commands.fd >= 0 && data.fd >= 0 && handshake(-1)) {
                connected = true;
                bool ok = true;
                std::unique_lock<std::mutex> l(queue.m);
                while (ok) {
                    queue.cv.wait(l, [&] { return queue.closed || !queue.q.empty(); });
                    if (queue.closed) break;
                    Ref<Frame> f = queue.pop();
                    l.unlock();
                    ok = data.send(headerText(fps) + frameText(*f) + "\n");
                    l.lock();
                }
                connected = false;
                queue.q.clear();
            }
            commands.close();
            data.close();
        }
    }
    ~NetworkTransmitterNode() { stop(); }
};

EXPORT void* Mvx2BasicIO_NetworkTransmitterGraphNode_Create(const char* unsupported, const char* commandsSocket, const char* dataSocket, uint32_t sendBufferCapacity, int enableTransmission) {
    NetworkTransmitterNode* n = new NetworkTransmitterNode(sendBufferCapacity);
    n->transmitting = enableTransmission;
    n->set(unsupported, commandsSocket, dataSocket);
    n->start();
    return n;
}

EXPORT void Mvx2BasicIO_NetworkTransmitterGraphNode_SetUnsupportedReceiverProtocolVersions(void* h, const char* unsupported) {
    setUnsupportedVersions<NetworkTransmitterNode>(h, unsupported);
}

EXPORT void Mvx2BasicIO_NetworkTransmitterGraphNode_SetSockets(void* h, const char* commandsSocket, const char* dataSocket) {
    setSockets<NetworkTransmitterNode>(h, commandsSocket, dataSocket);
}

EXPORT void Mvx2BasicIO_NetworkTransmitterGraphNode_EnableTransmission(void* h, int enable) {
    if (NetworkTransmitterNode* n = as<NetworkTransmitterNode>(h)) n->transmitting = enable;
}

EXPORT uint64_t Mvx2BasicIO_NetworkTransmitterGraphNode_GetDroppedAtomsCount(void* h) {
    NetworkTransmitterNode* n = as<NetworkTransmitterNode>(h);
    return n ? n->queue.droppedCount() : 0;
}

EXPORT void Mvx2BasicIO_NetworkTransmitterGraphNode_ResetDroppedAtomsCounter(void* h) {
    if (NetworkTransmitterNode* n = as<NetworkTransmitterNode>(h)) n->queue.resetDropped();
}

// A source that connects to a transmitter and keeps the frames it receives until the runner takes them.
struct NetworkReceiverNode : Source, NetworkLink {
    FrameQueue queue;
    int64_t timeout;
    NetworkReceiverNode(uint32_t receiveBufferCapacity, int64_t timeout) : queue(receiveBufferCapacity, FrameQueue::BLOCK_FRAMES), timeout(timeout) {}
    bool open() override { return true; }
    uint32_t count() override { return UINT32_MAX; }  // a stream
    Ref<Frame> get(uint32_t) override {
        std::unique_lock<std::mutex> l(queue.m);
        if (!queue.cv.wait_for(l, std::chrono::milliseconds(timeout), [&] { return !queue.q.empty(); })) return Ref<Frame>();
        return queue.pop();
    }
    void start() { thread = std::thread(&NetworkReceiverNode::receive, this); }
    void stop() { NetworkLink::stop(queue, {}); }
    void receive() {
        std::string commandsAt, dataAt, line, text;
        {
            std::lock_guard<std::mutex> l(m);
            commandsAt = commandsAddress;
            dataAt = dataAddress;
        }
        auto deadline = std::chrono::steady_clock::now() + std::chrono::milliseconds(timeout);
        while ((commands.fd = openSocket(commandsAt, false)) < 0 && !queue.closed && std::chrono::steady_clock::now() < deadline)
            std::this_thread::sleep_for(std::chrono::milliseconds(20));
        if (commands.fd >= 0) data.fd = openSocket(dataAt, false);
        if (data.fd < 0 || !handshake(timeout)) {
            mvxLog("no transmitter connected at " + commandsAt + " and " + dataAt);
            return;
        }
        while (data.readLine(line, -1)) {
            if (!line.empty()) {
                text += line + '\n';
                continue;
            }
            std::istringstream in(text);
            std::vector<Ref<Frame>> frames;
            text.clear();
            if (!parseMvx(in, frames, fps)) mvxLog("received an invalid frame");
            std::unique_lock<std::mutex> l(queue.m);
            for (auto& f : frames) queue.push(l, f);
        }
    }
    ~NetworkReceiverNode() { stop(); }
};

EXPORT void* Mvx2BasicIO_NetworkReceiverGraphNode_Create(const char* unsupported, const char* commandsSocket, const char* dataSocket, uint32_t receiveBufferCapacity, int64_t responseReceiveTimeout) {
    NetworkReceiverNode* n = new NetworkReceiverNode(receiveBufferCapacity, responseReceiveTimeout);
    n->set(unsupported, commandsSocket, dataSocket);
    n->start();
    return n;
}

EXPORT void Mvx2BasicIO_NetworkReceiverGraphNode_SetUnsupportedTransmitterProtocolVersions(void* h, const char* unsupported) {
    setUnsupportedVersions<NetworkReceiverNode>(h, unsupported);
}

EXPORT void Mvx2BasicIO_NetworkReceiverGraphNode_SetSockets(void* h, const char* commandsSocket, const char* dataSocket) {
    setSockets<NetworkReceiverNode>(h, commandsSocket, dataSocket);
}

// ### File info ###

struct FileInfo : Obj {
    bool valid;
    float fps = 0;
    std::vector<Ref<Frame>> frames;
    bool has(int kind) { return !frames.empty() && frames[0]->find(kind); }
};

EXPORT void* Mvx2BasicIO_Mvx2FileBasicDataInfo_Create(const char* path) {
    FileInfo* info = new FileInfo;
    info->valid = readMvxFile(str(path), info->frames, info->fps);
    return info;
}

EXPORT void Mvx2BasicIO_Mvx2FileBasicDataInfo_Delete(void* h) { unref(as<FileInfo>(h)); }

#define INFO(Name, expression) \
    EXPORT auto Mvx2BasicIO_Mvx2FileBasicDataInfo_##Name(void* h) { FileInfo* i = as<FileInfo>(h); return i ? expression : 0; }
INFO(IsValid, (int)i->valid)
INFO(IsSingleFrame, (int)(i->frames.size() == 1))
INFO(GetNumFrames, (uint32_t)i->frames.size())
INFO(GetFPS, i->fps)
INFO(HasDepthMap, (int)i->has(DEPTHMAP_TEXTURE))
INFO(HasIRTexture, (int)i->has(IR_TEXTURE))
INFO(HasColorTexture, (int)(i->has(RGB_TEXTURE) || i->has(NVX_TEXTURE) || i->has(DXT5YCOCG_TEXTURE) || i->has(DXT1_TEXTURE) ||
                            i->has(ETC2_TEXTURE) || i->has(ASTC_TEXTURE)))
INFO(HasVertices, (int)i->has(VERTEX_POSITIONS))
INFO(HasNormals, (int)i->has(VERTEX_NORMALS))
INFO(HasColors, (int)i->has(VERTEX_COLORS))
INFO(HasUVs, (int)i->has(VERTEX_UVS))
INFO(HasIndices, (int)i->has(VERTEX_INDICES))
INFO(HasAudio, (int)i->has(AUDIO))
INFO(CanRenderThumbnail, (int)(i->has(VERTEX_POSITIONS) && values<float>(*i->frames[0], VERTEX_POSITIONS).size() >= 3))

EXPORT void* Mvx2BasicIO_Mvx2FileBasicDataInfo_GetFirstFrame(void* h) {
    FileInfo* i = as<FileInfo>(h);
    return i && !i->frames.empty() ? i->frames[0].give() : nullptr;
}

// Plots each vertex of the first frame in its colour (white without colours) on a cleared RGBA buffer,
// x and y scaled to the bounding box, y up.
EXPORT void Mvx2BasicIO_Mvx2FileBasicDataInfo_RenderThumbnail(void* h, uint8_t* rgba, int32_t width, int32_t height) {
    FileInfo* i = as<FileInfo>(h);
    if (!Mvx2BasicIO_Mvx2FileBasicDataInfo_CanRenderThumbnail(h) || !rgba || width <= 0 || height <= 0) return;
    memset(rgba, 0, (size_t)width * height * 4);
    std::vector<float> v = values<float>(*i->frames[0], VERTEX_POSITIONS);
    std::vector<uint8_t> colors = values<uint8_t>(*i->frames[0], VERTEX_COLORS);
    float box[4] = {v[0], v[1], v[0], v[1]};
    for (size_t k = 0; k + 2 < v.size(); k += 3)
        for (int a = 0; a < 2; a++) {
            box[a] = std::min(box[a], v[k + a]);
            box[a + 2] = std::max(box[a + 2], v[k + a]);
        }
    for (size_t k = 0; k + 2 < v.size(); k += 3) {
        float sx = box[2] > box[0] ? (v[k] - box[0]) / (box[2] - box[0]) : 0;
        float sy = box[3] > box[1] ? (box[3] - v[k + 1]) / (box[3] - box[1]) : 0;
        uint8_t* pixel = rgba + 4 * ((size_t)(sy * (height - 1) + 0.5f) * width + (size_t)(sx * (width - 1) + 0.5f));
        const uint8_t white[3] = {255, 255, 255};
        memcpy(pixel, colors.size() >= k + 3 ? &colors[k] : white, 3);
        pixel[3] = 255;
    }
}
