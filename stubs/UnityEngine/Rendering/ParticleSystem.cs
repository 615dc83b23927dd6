// Stand-in for UnityEngine.ParticleSystem (not Unity's code): written from the project's calls.
// Nothing is simulated or drawn: it keeps the particles that the code emits and sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public int maxParticles = 1000;
        private readonly List<Particle> particles = new List<Particle>();

        /// <summary>Adds count particles at the system's position (lifetime 5, size 1, white), up to maxParticles.</summary>
        public void Emit(int count)
        {
            for (int i = 0; i < count && particles.Count < maxParticles; i++)
            {
                particles.Add(new Particle { position = transform.position, lifetime = 5f, size = 1f, color = new Color32(255, 255, 255, 255) });
            }
        }

        /// <summary>Copies the particles into the array as far as it reaches; returns how many.</summary>
        public int GetParticles(Particle[] particles)
        {
            int count = Math.Min(particles.Length, this.particles.Count);
            this.particles.CopyTo(0, particles, 0, count);
            return count;
        }

        /// <summary>Replaces the particles with the first size of the array (at most maxParticles).</summary>
        public void SetParticles(Particle[] particles, int size)
        {
            this.particles.Clear();
            int count = Math.Min(Math.Min(size, particles.Length), maxParticles);
            for (int i = 0; i < count; i++)
            {
                this.particles.Add(particles[i]);
            }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public float lifetime { get; set; }
            public float size { get; set; }
            public Color32 color { get; set; }
        }
    }
}
