// Stand-in for the Mvx2 native runtime (libMvx2, libMvx2BasicIO), which can't be had here: the objects that
// both libraries share. It does the work that the .NET binding asks for on the data that it is given.
#pragma once
#include <algorithm>
#include <atomic>
#include <chrono>
#include <condition_variable>
#include <cstdint>
#include <cstring>
#include <deque>
#include <mutex>
#include <string>
#include <thread>
#include <vector>

#define EXPORT extern "C" __attribute__((visibility("default")))

// Every handle handed to C# owns one reference; *_Delete releases it.
struct Obj {
    std::atomic<int> refs{1};
    Obj() {}
    Obj(const Obj&) {}  // a copy is a new object with its own count
    virtual ~Obj() {}
};
inline void unref(Obj* o) { if (o && --o->refs == 0) delete o; }

// The object behind a handle, or null for a null handle or one of another kind.
template <class T> T* as(void* handle) { return dynamic_cast<T*>(static_cast<Obj*>(handle)); }

template <class T> struct Ref {
    T* p = nullptr;
    Ref() {}
    Ref(T* q, bool addRef = true) : p(q) { if (p && addRef) p->refs++; }
    Ref(const Ref& o) : Ref(o.p) {}
    Ref& operator=(Ref o) { std::swap(p, o.p); return *this; }
    ~Ref() { unref(p); }
    T* operator->() const { return p; }
    T& operator*() const { return *p; }
    explicit operator bool() const { return p; }
    T* give() const { if (p) p->refs++; return p; }  // a new reference for the caller
};

struct Guid {
    uint8_t b[16] = {};
    bool operator==(const Guid& o) const { return !memcmp(b, o.b, 16); }
    bool nil() const { return *this == Guid(); }
};
inline Guid guidAt(const void* p) { Guid g; if (p) memcpy(g.b, p, 16); return g; }
inline std::string str(const void* p) { return p ? (const char*)p : ""; }

enum LayerKind {
    AUDIO, VERTEX_POSITIONS, VERTEX_COLORS, VERTEX_NORMALS, VERTEX_UVS, VERTEX_INDICES, CAMERA_PARAMS, TRANSFORM,
    SEGMENT_INFO, BYTEARRAY, DEPTHMAP_TEXTURE, IR_TEXTURE, RGB_TEXTURE, NVX_TEXTURE, DXT5YCOCG_TEXTURE, DXT1_TEXTURE,
    ETC2_TEXTURE, ASTC_TEXTURE, LAYER_KINDS
};
extern const char* const layerNames[LAYER_KINDS];
Guid layerGuid(int kind);
int layerKind(const Guid& g);  // -1 for no basic layer
inline bool floatLayer(int k) { return k == VERTEX_POSITIONS || k == VERTEX_NORMALS || k == VERTEX_UVS || k == CAMERA_PARAMS || k == TRANSFORM; }

struct Layer {
    int kind;
    Guid purpose;
    std::vector<uint8_t> data;  // floats, uint32 indices or bytes
};

struct Frame : Obj {
    std::vector<Layer> layers;
    const Layer* find(int kind) const {
        for (auto& l : layers) if (l.kind == kind) return &l;
        return nullptr;
    }
};

template <class T> std::vector<T> values(const Frame& f, int kind) {
    const Layer* l = f.find(kind);
    std::vector<T> v(l ? l->data.size() / sizeof(T) : 0);
    if (!v.empty()) memcpy(v.data(), l->data.data(), v.size() * sizeof(T));
    return v;
}

void mvxLog(const std::string& message);

struct Graph;
struct Node : Obj {
    bool inGraph = false;  // in a builder or a graph
    Graph* graph = nullptr;
    size_t index = 0;
    virtual Ref<Frame> process(Ref<Frame> f) { return f; }  // the frame to pass on, or none
};

// The first node of a graph.
struct Source : Node {
    std::vector<Ref<Frame>> frames;
    float fps = 0;
    virtual bool open() = 0;
    virtual uint32_t count() { return frames.size(); }
    virtual Ref<Frame> get(uint32_t i) { return i < frames.size() ? frames[i] : Ref<Frame>(); }
};

struct Graph : Obj {
    std::vector<Ref<Node>> nodes;
    Source* source() { return static_cast<Source*>(nodes[0].p); }
    void pass(Ref<Frame> f, size_t from) { for (size_t i = from; f && i < nodes.size(); i++) f = nodes[i]->process(f); }
    ~Graph() { for (auto& n : nodes) n->graph = nullptr; }
};

// A bounded queue of frames: when full it drops and counts the incoming frame, or makes the caller wait
// until there is room or the queue is closed.
struct FrameQueue {
    enum { DROP_FRAMES = 0, BLOCK_FRAMES = 1 };
    std::mutex m;
    std::condition_variable cv;
    std::deque<Ref<Frame>> q;
    uint32_t capacity;
    int fullBehaviour;
    uint64_t dropped = 0;
    bool closed = false;
    FrameQueue(uint32_t capacity, int fullBehaviour) : capacity(capacity), fullBehaviour(fullBehaviour) {}
    bool push(std::unique_lock<std::mutex>& l, Ref<Frame> f) {
        if (q.size() >= capacity) {
            if (fullBehaviour == DROP_FRAMES) { dropped++; return false; }
            cv.wait(l, [&] { return q.size() < capacity || closed; });
            if (closed) return false;
        }
        q.push_back(f);
        cv.notify_all();
        return true;
    }
    Ref<Frame> pop() {
        Ref<Frame> f = q.front();
        q.pop_front();
        cv.notify_all();
        return f;
    }
    void close() {
        std::lock_guard<std::mutex> l(m);
        closed = true;
        cv.notify_all();
    }
    void reopen() {
        std::lock_guard<std::mutex> l(m);
        closed = false;
    }
    void setFullBehaviour(int behaviour) {
        std::lock_guard<std::mutex> l(m);
        fullBehaviour = behaviour;
    }
    uint64_t droppedCount() {
        std::lock_guard<std::mutex> l(m);
        return dropped;
    }
    void resetDropped() {
        std::lock_guard<std::mutex> l(m);
        dropped = 0;
    }
};
